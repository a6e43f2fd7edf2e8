/*
 * Event payload announcing a series by id within an experiment, with its full SeriesHeader
 * description.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Events;

public class SeriesCreated : EventBase
{
    public Guid ExperimentId { get; set; }

    public Guid SeriesId { get; set; }

    public SeriesHeader Series { get; set; }
}
