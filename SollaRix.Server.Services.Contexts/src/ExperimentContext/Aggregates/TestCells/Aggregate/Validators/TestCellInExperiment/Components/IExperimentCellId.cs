/*
 * Marks a command as carrying a read-write experiment cell Guid for test-cell-in-experiment
 * validation.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components;

public interface IExperimentCellId : ICommand
{
    Guid ExperimentCellId { get; set; }
}
