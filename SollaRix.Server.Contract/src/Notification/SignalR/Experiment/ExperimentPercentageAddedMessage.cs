/*
 * Immutable SignalR payload carrying an experiment's progress percentage together with its name.
 */
using SollaRix.Server.Contract;

namespace SollaRix.Server.Contract.Notification.SignalR.Experiment
{
    public record ExperimentPercentageAddedMessage : IConcurrentSignalRMessage
    {
        public Guid ExperimentId { get; init; }

        /// <summary>
        /// default! only silences the nullable warning, so the name stays null unless the sender
        /// sets it.
        /// </summary>
        public string ExperimentName { get; init; } = default!;

        public decimal Percentage { get;  init; }
    }
}
