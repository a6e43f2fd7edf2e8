/*
 * Marks a command as carrying the electrolyte volume as a decimal for test-cell-in-experiment
 * validation.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components;

public interface IElectrolyteVolume : ICommand
{
    decimal ElectrolyteVolume { get; set; }
}
