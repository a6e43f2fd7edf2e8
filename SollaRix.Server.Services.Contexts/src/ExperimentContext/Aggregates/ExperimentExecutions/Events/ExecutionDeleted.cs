/*
 * Event that lists deleted execution channel ids, and the list starts empty rather than null when
 * it is not assigned.
 */
using SollaRix.Server.Contract.Infrastructure;
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Events
{
	public class ExecutionDeleted : EventBase
	{
		public IList<Guid> ExperimentExecutionChannelIds { get; set; } = new List<Guid>();
	}
}
