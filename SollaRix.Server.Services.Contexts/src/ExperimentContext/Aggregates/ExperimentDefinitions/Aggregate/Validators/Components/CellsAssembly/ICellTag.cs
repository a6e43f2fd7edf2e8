/*
 * Exposes a read-write CellTag string on commands implementing this interface.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;

public interface ICellTag : ICommand
{
    string CellTag { get; set; }
}
