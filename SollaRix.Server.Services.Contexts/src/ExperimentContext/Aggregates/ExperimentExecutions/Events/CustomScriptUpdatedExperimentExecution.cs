/*
 * Event that carries an updated custom script, as a ushort array plus a hash string, along with
 * the composer, cell group, experiment and target cells.
 */
using SollaRix.Server.Contract.Infrastructure;
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Events
{
	public class CustomScriptUpdatedExperimentExecution : EventBase
	{
		public Guid ComposerId { get; set; }
		public Guid CellGroupId { get; set; }
		public Guid ExperimentId { get; set; }
		public IList<CustomScriptCells> Cells { get; set; }
		
		public ushort[] CustomScriptBody { get; set; }
		
		public string CustomScriptHash { get; set; }
	}

	/// <summary>
	/// Each entry ties an experiment cell to a channel and a device, and its init-only setters fix
	/// the values once the object is built.
	/// </summary>
	public class CustomScriptCells
	{
		public Guid ExperimentCellId { get; init; }
		public Guid ChannelId { get; init; }
		public Guid DeviceId { get; init; }
	}
}
