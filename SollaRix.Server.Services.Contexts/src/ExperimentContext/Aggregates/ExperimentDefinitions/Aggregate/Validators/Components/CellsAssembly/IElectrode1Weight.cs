/*
 * Exposes Electrode1Weight as a decimal on commands; decimal keeps such weights exact in base ten.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;

public interface IElectrode1Weight : ICommand
{
    decimal Electrode1Weight { get; set; }
}
