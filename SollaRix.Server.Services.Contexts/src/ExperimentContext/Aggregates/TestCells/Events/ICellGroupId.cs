/*
 * Marks an aggregate event as carrying a read-write cell group Guid.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events;

public interface ICellGroupId : IAggregateEvent
{ 
    Guid CellGroupId { get; set; }
}
