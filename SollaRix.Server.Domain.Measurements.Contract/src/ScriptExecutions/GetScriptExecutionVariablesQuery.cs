/*
 * Query record that returns only the variables of one script execution.
 */
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors;
using SollaRix.Server.Utils.Common.CQRS;
using System;

namespace SollaRix.Server.Domain.Measurements.Contract.ScriptExecutions
{
    [EntityInformation(Name = "ScriptExecution")]
    public record GetScriptExecutionVariablesQuery : ISubscribableSingleQuery<ScriptExecutionVariablesOnlyDto>
    {
        public Guid ScriptExecutionId { get; set; }

        /// <summary>
        /// Only progress patches pass this filter; every other patch kind is ignored by this query.
        /// </summary>
        public bool IsInterestedIn(IPatch patch) => patch is ScriptExecutionProgressPatchDto;
    }
}
