/*
 * Command for the experiment definition aggregate that assigns one experiment cell in a cell group
 * to a device channel. It carries the device and channel ids and their display names, the same
 * four values CellEntity stores beside IsAssigned. A flag marks whether the assignment was made
 * automatically.
 */
#region using

using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAsignment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;

#endregion


namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellsAssignment {
	[BelongsToAggregate(typeof(ExperimentDefinitionAggregate))]
	public class AssignCell : CommandBase, ICellGroupId, IExperimentCellId, IDeviceId, IChannelId, IAutoAssigned {
		#region Implementation of ICellGroupId

		public Guid CellGroupId { get; set; }

		#endregion

		#region Implementation of IExperimentCellId

		public Guid ExperimentCellId { get; set; }

		#endregion

		#region Implementation of IChannelId

		public Guid ChannelId { get; set; }

		#endregion

		#region Implementation of IDeviceId

		public Guid DeviceId { get; set; }

		#endregion

		/// <summary>
		/// False unless set, so an assignment counts as manual by default.
		/// </summary>
		public bool AutoAssigned { get; set; }

		/// <summary>
		/// The names are carried beside the ids, and nothing here checks that they match.
		/// </summary>
		public string ChannelName { get; set; }

		public string DeviceName { get; set; }
	}
}
