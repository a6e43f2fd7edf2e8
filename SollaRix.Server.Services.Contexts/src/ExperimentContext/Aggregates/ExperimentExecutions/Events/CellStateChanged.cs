/*
 * Event that assigns one experiment cell, found by its cell group Guid and its own Guid, a new
 * ExperimentExecutionSimpleState taken from the aggregate namespace.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate;
using System;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Events
{
	public class CellStateChanged : EventBase
	{
		public Guid CellGroupId { get; set; }
		public Guid ExperimentCellId { get; set; }
		public ExperimentExecutionSimpleState State { get; set; }
	}
}
