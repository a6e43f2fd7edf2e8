/*
 * Carries one device-level log line, holding the device id, message text, severity, source and
 * creation time with offset. It has the same shape as the channel log record but no channel id,
 * and the constructor stores each argument as given.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Contract.Logging;
using MediatR;

namespace SollaRix.Server.Contract.Contexts.DeviceContext.Saga.DeviceLogExecutions
{
    public class DeviceLogDto : ResponseBase
    {
        public DeviceLogDto(Guid responseId, long versionNumber, Guid deviceId, string logMessage, LogSeverity severity, DateTimeOffset created, LogSource source) : base(responseId, versionNumber)
        {
            DeviceId = deviceId;
            LogMessage = logMessage;
            Severity = severity;
            Created = created;
            Source = source;
        }

        public Guid DeviceId { get; set; }
        public string LogMessage { get; set; }
        public LogSeverity Severity { get; set; }
        public DateTimeOffset Created { get; set; }
        public LogSource Source { get; set; }
    }
}
