/*
 * Record sent as a SignalR notification reporting an experiment cell's running state. It has no
 * constructor, so senders set every value through object initializers.
 */
using System;

namespace SollaRix.Server.Contract.Notification.SignalR.ExperimentCell
{
    public record ExperimentCellStateChangedCellExecutionMessage : IConcurrentSignalRMessage
    {
        public Guid ExperimentId { get; init; }

        public Guid CellGroupId { get; init; }

        public Guid ExperimentCellId { get; init; }

        public CellRunningStateEnum CellRunningState { get; init; }

        public bool LastLogErrorVisible { get; init; }
    }
}
