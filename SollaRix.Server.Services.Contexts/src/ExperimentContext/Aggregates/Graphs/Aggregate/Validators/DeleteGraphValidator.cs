/*
 * Validator for DeleteGraph that adds no rules of its own, so only rules from its base class
 * apply.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate.Validators
{
    public class DeleteGraphValidator : CommandValidator<DeleteGraph>
    {
        public DeleteGraphValidator()
        {

        }
    }
}
