/*
 * Immutable record carrying one channel log entry, with severity and source enums taken from the
 * logging contract.
 */
using SollaRix.Server.Contract.Logging;
using System;

namespace SollaRix.Server.Contract.Notification.SignalR.Device
{
    public record DeviceChannelLogDtoMessage : IConcurrentSignalRMessage
    {
        public Guid ResponseId { get; init; }
        public long VersionNumber { get; init; }
        public Guid DeviceId { get; init; }
        public Guid ChannelId { get; init; }
        public string LogMessage { get; init; }
        public LogSeverity Severity { get; init; }
        /// <summary>
        /// DateTimeOffset keeps the creation time together with its UTC offset.
        /// </summary>
        public DateTimeOffset Created { get; init; }
        public LogSource Source { get; init; }
    }
}
