/*
 * Event payload pairing a graph column id with the graph's new name.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Events;

public class GraphRenamed : EventBase
{
    public string Name { get; set; }

    public Guid GraphColumnId { get; set; }
}
