/*
 * Event payload with experiment and graph column ids, an IgnoreErrorWhenNoChange flag, and layout
 * settings that start as a new instance rather than null.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Notification.Graph;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Events;

public class GraphLayoutChanged : EventBase
{
    public Guid ExperimentId { get; set; }

    public Guid GraphColumnId { get; set; }

    public bool IgnoreErrorWhenNoChange { get; set; }

    public GraphLayoutSettings LayoutSettings { get; set; } = new();
}
