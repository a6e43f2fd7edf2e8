/*
 * Event data that hides the last error log entry of one measurement within an execution and
 * channel.
 */
using System;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events;

public class LastErrorLogHidden : EventBase
{
    public Guid ExperimentExecutionId { get; set; }
    public Guid MeasurementId { get; set; }
    public Guid ChannelId { get; set; }
}
