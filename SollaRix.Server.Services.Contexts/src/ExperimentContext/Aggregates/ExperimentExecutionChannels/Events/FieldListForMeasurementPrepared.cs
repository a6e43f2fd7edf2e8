/*
 * Event data that carries a prepared header field list for one measurement on a device channel and
 * composer, together with a file name, time, message count and the header fields themselves.
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Experiments;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events;

public class FieldListForMeasurementPrepared : EventBase
{
    public string File { get; set; }
    public Guid ChannelId { get; set; }
    public Guid DeviceId { get; set; }
    public Guid ComposerId { get; set; }
    public Guid MeasurementId { get; set; }
    /// <summary>
    /// Time and MsgCount are held as strings rather than as numeric or time types, so any parsing
    /// falls to the consumer.
    /// </summary>
    public String Time { get; set; }
    public String MsgCount { get; set; }
    /// <summary>
    /// This list has no initializer and stays null unless it is set.
    /// </summary>
    public List<HeaderFieldType> HeaderFields { get; set; }
}
