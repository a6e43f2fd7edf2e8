/*
 * Immutable SignalR payload saying whether a cell's last error log is visible, along with the
 * cell's running state and ids.
 */
using SollaRix.Server.Contract;

namespace SollaRix.Server.Contract.Notification.SignalR.ExperimentCell
{
    public record ExperimentCellLastErrorLogVisibleMessage : IConcurrentSignalRMessage
    {
        public Guid ExperimentId { get; init; }

        public Guid CellGroupId { get; init; }

        public Guid ExperimentCellId { get; init; }

        public CellRunningStateEnum CellRunningState { get; init; }
        
        public bool LastLogErrorVisible { get; init; }
    }
}
