/*
 * Query record asking for the chart source of one script execution, answered with a
 * ChartSourceDto.
 */
using SollaRix.Server.Utils.Common.CQRS;
using System;

namespace SollaRix.Server.Domain.Measurements.Contract.ScriptExecutions
{
    [EntityInformation(Name = "ScriptExecution")]
    public record GetChartSourceForScriptExecutionQuery : ISubscribableSingleQuery<ChartSourceDto>
    {
        public Guid ScriptExecutionId { get; set; }

        /// <summary>
        /// Accepts every query context without checking it.
        /// </summary>
        public bool IsInterestedIn(IQueryContext context) => true;
    }
}
