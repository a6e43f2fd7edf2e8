/*
 * Event data announcing that a channel's execution was deleted from an experiment, with the ids of
 * its measurements.
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events;

public class ExperimentExecutionChannelDeleted : EventBase
{
    public Guid ExperimentId { get; set; }
    /// <summary>
    /// There is no default for this list, so it stays null unless a caller sets it.
    /// </summary>
    public IList<Guid> MeasurementIds { get; set; }
}
