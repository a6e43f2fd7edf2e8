/*
 * Marks a command as carrying the second electrode's weight as a decimal for
 * test-cell-in-experiment validation.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components;

public interface IElectrode2Weight : ICommand
{
    decimal Electrode2Weight { get; set; }
}
