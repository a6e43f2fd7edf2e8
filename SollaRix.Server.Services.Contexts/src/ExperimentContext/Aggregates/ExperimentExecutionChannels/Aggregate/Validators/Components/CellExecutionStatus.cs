/*
 * Reusable FluentValidation rule set for types implementing ICellExecutionCommand, which a command
 * validator can merge in through Include; its one rule rejects a null Command property and ends
 * with BuildWithError.
 */
using FluentValidation;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components
{
    public class CellExecutionStatus<T> : ValidatorBase<T> where T : ICellExecutionCommand
    {
        public CellExecutionStatus()
        {
            this.RuleFor(item => item.Command)
               .NotNull()
               .BuildWithError();
        }
    }
}
