/*
 * Immutable SignalR payload for one measurement log entry, holding its severity, optional text,
 * creation timestamp and a hardware-relative time span.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Saga.StreamLogExecutions;

namespace SollaRix.Server.Contract.Notification.SignalR.Experiment
{
    public record MeasurementLogDataEntryMessage : IConcurrentSignalRMessage
    {
        public Guid MeasurementId { get; init; }

        public ControllerLogDataSeverity Severity { get; init; }

        /// <summary>
        /// Nullable, so an entry may arrive without text.
        /// </summary>
        public string? Message { get; init; }

        public DateTimeOffset Created { get; init; }

        public TimeSpan TimeFromHardware { get; init; }

        public Guid ResponseId { get; init; }
    }
}
