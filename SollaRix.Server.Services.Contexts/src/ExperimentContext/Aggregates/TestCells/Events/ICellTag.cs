/*
 * Marks an aggregate event as carrying a read-write cell tag string.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events;

public interface ICellTag : IAggregateEvent
{
    string CellTag { get; set; }
}
