/*
 * Marks a command as carrying an experiment Guid, set only at initialization, for
 * test-cell-in-experiment validation.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components;

public interface IExperimentId : ICommand
{
    Guid ExperimentId { get; init; }
}
