/*
 * Event payload setting one series' SeriesColor, a type from the ApplySettings commands namespace,
 * and locating the series by experiment, graph column and series ids.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Commands.ApplySettings;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Events;

public class SeriesColorChanged : EventBase
{
    public Guid ExperimentId { get; set; }

    public Guid GraphColumnId { get; set; }

    public Guid SeriesId { get; set; }

    public SeriesColor SeriesColor { get; set; }
}
