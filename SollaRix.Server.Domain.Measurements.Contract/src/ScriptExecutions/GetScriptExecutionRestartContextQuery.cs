/*
 * Query record for one script execution's restart context; the id is required at initialization
 * and fixed afterwards.
 */
using SollaRix.Server.Utils.Common.CQRS;
using System;

namespace SollaRix.Server.Domain.Measurements.Contract.ScriptExecutions
{
    [EntityInformation(Name = "ScriptExecution")]
    public record GetScriptExecutionRestartContextQuery : ISubscribableSingleQuery<ScriptExecutionRestartContextDto>
    {
        public required Guid ScriptExecutionId { get; init; }
    }
}
