/*
 * Event payload carrying the new Name of one series, located by its experiment, graph column and
 * series ids.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Events;

public class SeriesNameChanged : EventBase
{
    public Guid ExperimentId { get; set; }

    public Guid GraphColumnId { get; set; }

    public Guid SeriesId { get; set; }

    public string Name { get; set; }
}
