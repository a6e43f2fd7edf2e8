/*
 * Adds no rules of its own for SetLastErrorHidden commands. Any checks come from the
 * CommandValidator base.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators
{
    public class SetLastErrorHiddenValidator : CommandValidator<SetLastErrorHidden>
    {
        public SetLastErrorHiddenValidator()
        {
        }
    }
}
