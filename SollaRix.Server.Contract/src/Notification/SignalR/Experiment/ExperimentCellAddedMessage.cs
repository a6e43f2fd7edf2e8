/*
 * Immutable SignalR payload reporting that a cell was added to an experiment, keyed by experiment,
 * cell group and cell, with the experiment version.
 */
using SollaRix.Server.Contract;

namespace SollaRix.Server.Contract.Notification.SignalR.Experiment
{
    public record ExperimentCellAddedMessage : IConcurrentSignalRMessage
    {
        public Guid ExperimentId { get; init; }

        public Guid CellGroupId { get; init; }

        public Guid ExperimentCellId { get; init; }

        public long ExperimentVersionNumber { get; init; }
    }
}
