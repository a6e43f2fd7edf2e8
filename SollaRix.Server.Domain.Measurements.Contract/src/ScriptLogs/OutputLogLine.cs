/*
 * Server DTO for one log line: id, line number, time, severity and message.
 */
using SollaRix.Server.Utils.Common.CQRS;
using System;

namespace SollaRix.Server.Domain.Measurements.Contract.ScriptLogs
{
    public record OutputLogLine(Guid Id, long LineNumber, double Time, LogSeverity Severity, string Message) : IServerDto;
}
