/*
 * Query record for one script execution's ScriptExecutionDto, with a filter over incoming patches.
 */
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors;
using SollaRix.Server.Utils.Common.CQRS;
using System;

namespace SollaRix.Server.Domain.Measurements.Contract.ScriptExecutions
{
    [EntityInformation(Name = "ScriptExecution")]
    public record GetScriptExecutionQuery : ISubscribableSingleQuery<ScriptExecutionDto>
    {
        public Guid ScriptExecutionId { get; set; }
        public bool WithProgressPatches { get; set; } = true;

        /// <summary>
        /// Non-progress patches always pass; progress patches pass only while WithProgressPatches
        /// is true, which is its default.
        /// </summary>
        public bool IsInterestedIn(IPatch patch) => patch is not ScriptExecutionProgressPatchDto || WithProgressPatches;
    }
}
