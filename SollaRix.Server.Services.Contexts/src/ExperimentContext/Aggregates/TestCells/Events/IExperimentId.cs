/*
 * Marks an aggregate event as carrying a read-write experiment Guid.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events;

public interface IExperimentId : IAggregateEvent
{ 
    Guid ExperimentId { get; set; }
}
