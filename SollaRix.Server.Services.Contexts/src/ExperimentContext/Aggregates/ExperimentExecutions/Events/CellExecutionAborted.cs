/*
 * Event that names a single experiment cell, by Guid, whose execution is aborted.
 */
using SollaRix.Server.Contract.Infrastructure;
using System;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Events
{
	public class CellExecutionAborted : EventBase
	{
		public Guid ExperimentCellId { get; set; }
	}
}
