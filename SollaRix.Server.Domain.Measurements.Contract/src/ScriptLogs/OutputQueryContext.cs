/*
 * Value-type query context naming a script execution and a file name.
 */
using SollaRix.Server.Utils.Common.CQRS;
using System;

namespace SollaRix.Server.Domain.Measurements.Contract.ScriptLogs
{
    public record struct OutputQueryContext(Guid ScriptExecutionId, string FileName) : IQueryContext;
}
