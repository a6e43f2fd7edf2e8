using SollaRix.Server.Contract;

namespace SollaRix.Server.Contract.Notification.SignalR.Experiment
{
    /// <summary>
    /// Generated when copy of experiment is finished.
    /// </summary>
    public record ExperimentCopyFinishedMessage : IConcurrentSignalRMessage
    {
        /// <summary>
        /// Id of copied experiment.
        /// </summary>
        public Guid DuplicatedExperimentId { get; init; }
    }
}
