/*
 * Single FluentValidation rule for DeliverExpectedSeriesToCreate: ExperimentId must not be
 * Guid.Empty, the default Guid. The counts dictionary is not checked, so an empty map passes.
 */
using static SollaRix.Server.Contract.Extentions;
using FluentValidation;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Aggregate.Validators
{
    public class DeliverExpectedSeriesToCreateValidator : CommandValidator<DeliverExpectedSeriesToCreate>
    {
        public DeliverExpectedSeriesToCreateValidator()
        {
            RuleFor(item => item.ExperimentId).NotEqual(default(Guid)).BuildWithError();
        }
    }
}
