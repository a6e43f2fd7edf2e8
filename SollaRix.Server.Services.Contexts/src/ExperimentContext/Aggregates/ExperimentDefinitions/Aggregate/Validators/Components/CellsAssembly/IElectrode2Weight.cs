/*
 * Exposes Electrode2Weight, the second electrode's decimal weight, on commands implementing this
 * interface.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;

public interface IElectrode2Weight : ICommand
{
    decimal Electrode2Weight { get; set; }
}
