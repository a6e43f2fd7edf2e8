/*
 * Event, built on EventBase, that carries a settable list of cell Guids to abort in one event.
 */
using SollaRix.Server.Contract.Infrastructure;
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Events
{
	public class AllExecutionAborted : EventBase
	{
		public IList<Guid> CellsToAbort { get; set; }
	}
}
