/*
 * Carries one log line that belongs to a specific channel of a device. It records the device and
 * channel ids, the message text, a severity, a source and a creation time with offset. The
 * constructor copies each argument into its property without checks.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Logging;

namespace SollaRix.Server.Contract.Contexts.DeviceContext.Saga.DeviceChannelLogExecutions
{
    public class DeviceChannelLogDto : ResponseBase
    {
        public DeviceChannelLogDto(Guid responseId, long versionNumber, Guid deviceId, Guid channelId, string logMessage, LogSeverity severity, DateTimeOffset created, LogSource source) : base(responseId, versionNumber)
        {
            DeviceId = deviceId;
            ChannelId = channelId;
            LogMessage = logMessage;
            Severity = severity;
            Created = created;
            Source = source;
        }

        public Guid DeviceId { get; set; }
        public Guid ChannelId { get; set; }
        public string LogMessage { get; set; }
        public LogSeverity Severity { get; set; }
        public DateTimeOffset Created { get; set; }
        public LogSource Source { get; set; }
    }
}
