/*
 * Event that reports a decimal percentage for one experiment cell inside a cell group, both given
 * by Guid.
 */
using SollaRix.Server.Contract.Infrastructure;
using System;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Events
{
	public class CellPercentageChanged : EventBase
	{
		public Guid CellGroupId { get; set; }
		public Guid ExperimentCellId { get; set; }
		/// <summary>
		/// No range is enforced here, so any decimal value can be set.
		/// </summary>
		public decimal Percentage { get; set; }
	}
}
