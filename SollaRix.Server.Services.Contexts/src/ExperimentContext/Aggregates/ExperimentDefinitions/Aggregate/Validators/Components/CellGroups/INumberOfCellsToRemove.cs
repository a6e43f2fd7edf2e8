/*
 * Exposes an int NumberOfCellsToRemove on commands; the interface itself sets no range on it.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;

public interface INumberOfCellsToRemove : ICommand
{
    int NumberOfCellsToRemove { get; set; }
}
