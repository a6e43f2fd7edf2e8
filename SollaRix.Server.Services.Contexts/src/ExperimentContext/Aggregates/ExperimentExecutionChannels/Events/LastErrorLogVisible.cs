/*
 * Event data that shows the last error log entry for one measurement. It carries the entry's
 * severity and message, the time reported by the hardware, and a running error count.
 */
using System;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Saga.StreamLogExecutions;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events
{
    public class LastErrorLogVisible : EventBase
    {
        public Guid ExperimentExecutionId { get; set; }
        public Guid MeasurementId { get; set; }
        public Guid ChannelId { get; set; }
        public ControllerLogDataSeverity Severity { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// This is a TimeSpan taken from hardware, not a wall-clock timestamp.
        /// </summary>
        public TimeSpan TimeFromHardware { get; set; }
        /// <summary>
        /// A long, so the count does not overflow where an int would.
        /// </summary>
        public long NumberOfErrors { get; set; }
    }
}
