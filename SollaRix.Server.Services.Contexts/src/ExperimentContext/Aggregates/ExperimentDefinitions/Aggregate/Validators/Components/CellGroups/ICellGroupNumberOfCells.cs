/*
 * Exposes a NumberOfCells int on commands; the type sets no range, so zero and negatives are
 * representable.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;

public interface ICellGroupNumberOfCells : ICommand
{
    int NumberOfCells { get; set; }
}
