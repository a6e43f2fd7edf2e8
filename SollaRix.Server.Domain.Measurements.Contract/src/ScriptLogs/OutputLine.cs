/*
 * Server DTO for one output line: id, line number and string-keyed string values.
 */
using SollaRix.Server.Utils.Common.CQRS;
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Domain.Measurements.Contract.ScriptLogs
{
    public record OutputLine(Guid Id, long LineNumber, Dictionary<string, string> Values) : IServerDto;
}
