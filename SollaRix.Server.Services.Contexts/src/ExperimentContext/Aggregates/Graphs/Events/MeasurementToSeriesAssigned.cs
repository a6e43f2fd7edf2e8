/*
 * Event payload linking one measurement, script and experiment cell to a series within an
 * experiment, all by Guid ids.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Events;

public class MeasurementToSeriesAssigned : EventBase
{
    public Guid ExperimentId { get; set; }

    public Guid MeasurementId { get; set; }

    public Guid ScriptId { get; set; }

    public Guid ExperimentCellId { get; set; }

    public Guid SeriesId { get; set; }
}
