
/*
 * Immutable SignalR payload giving an experiment's state at a version number.
 */
namespace SollaRix.Server.Contract.Notification.SignalR.Experiment
{
    public record ExperimentStateMessage : IConcurrentSignalRMessage
    {
        public Guid ExperimentId { get; init; }

        public long VersionNumber { get; init; }

        public ExperimentState State { get; init; }

        /// <summary>
        /// Defaults to an empty list rather than null when the sender sets none.
        /// </summary>
        public List<LastChannelErrorVisible> LastChannelErrorVisibleList { get; init; } = new List<LastChannelErrorVisible>();
    }
}
