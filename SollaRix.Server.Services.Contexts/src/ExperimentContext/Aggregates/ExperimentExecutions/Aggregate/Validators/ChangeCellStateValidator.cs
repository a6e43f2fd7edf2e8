/*
 * Validator for ChangeCellState. It reuses the ExperimentCellId component, so only the cell id is
 * checked here.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate.Validators
{
    public class ChangeCellStateValidator : CommandValidator<ChangeCellState>
    {
        public ChangeCellStateValidator()
        {
            // The command fails when ExperimentCellId is Guid.Empty; the requested state itself is
            // not validated in this class.
            Include(new ExperimentCellId<ChangeCellState>());
        }
    }
}
