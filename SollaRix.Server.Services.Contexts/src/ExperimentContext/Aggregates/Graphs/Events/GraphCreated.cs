/*
 * Event payload for a new graph: its name, script id, graph column id, and the IsGraphColumnGraph
 * and IsExpanded flags.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Events;

public class GraphCreated : EventBase
{
    public string Name { get; set; }

    public bool IsGraphColumnGraph { get; set; }

    public Guid GraphColumnId { get; set; }

    public Guid ScriptId { get; set; }

    public bool IsExpanded { get; set; }
}
