/*
 * Marks an aggregate event as carrying a read-write experiment cell Guid.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events;

public interface IExperimentCellId : IAggregateEvent
{ 
    Guid ExperimentCellId { get; set; }
}
