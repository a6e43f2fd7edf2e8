/*
 * Reusable rule set for IExperimentId types: NotEmpty fails when ExperimentId is null or equals
 * its type's default value, such as Guid.Empty.
 */
using FluentValidation;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components
{
    public class ExperimentId<T> : ValidatorBase<T> where T : IExperimentId
    {
        public ExperimentId()
        {
            this.RuleFor(item => item.ExperimentId).NotEmpty().BuildWithError();
        }
    }
}
