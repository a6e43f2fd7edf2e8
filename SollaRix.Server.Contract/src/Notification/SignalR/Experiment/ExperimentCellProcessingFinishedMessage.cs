/*
 * Immutable SignalR payload reporting that a cell group finished processing, tagged with the
 * experiment version number.
 */
using SollaRix.Server.Contract;

namespace SollaRix.Server.Contract.Notification.SignalR.Experiment
{
    public record ExperimentCellProcessingFinishedMessage : IConcurrentSignalRMessage
    {
        public Guid ExperimentId { get; init; }

        public Guid CellGroupId { get; init; }

        public long ExperimentVersionNumber { get; init; }
    }
}
