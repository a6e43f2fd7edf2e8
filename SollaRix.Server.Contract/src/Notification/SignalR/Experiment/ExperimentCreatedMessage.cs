using SollaRix.Server.Contract;

namespace SollaRix.Server.Contract.Notification.SignalR.Experiment
{
    /// <summary>
    /// Messages with this type triggers the reloading of the experiment table.
    /// </summary>
    public record ExperimentCreatedMessage : IConcurrentSignalRMessage
    {
        // NOTE: this is needed for multiple copy paste of experiment (same experiment created event is fired multiple times).
        // Without this, there was a race condition, experiment table was not updating in UI.
        public Guid ExperimentId { get; init; }
    }
}
