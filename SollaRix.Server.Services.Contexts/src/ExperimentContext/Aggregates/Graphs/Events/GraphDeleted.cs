/*
 * Event payload identifying a deleted graph by its graph column id.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Events;

public class GraphDeleted : EventBase
{
    public Guid GraphColumnId { get; set; }
}
