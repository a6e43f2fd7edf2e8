/*
 * Marks a command as carrying a cell group Guid, set only at initialization, for
 * test-cell-in-experiment validation.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components;

public interface ICellGroupId : ICommand
{
    Guid CellGroupId { get; init; }
}
