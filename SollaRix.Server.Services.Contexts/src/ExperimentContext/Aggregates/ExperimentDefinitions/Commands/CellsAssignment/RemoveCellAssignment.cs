/*
 * Command for the experiment definition aggregate that removes the channel assignment of one
 * experiment cell, given its cell group and cell ids.
 */
#region using

using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;

#endregion


namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellsAssignment {
	[BelongsToAggregate(typeof(ExperimentDefinitionAggregate))]
	public class RemoveCellAssignment : CommandBase, ICellGroupId, IExperimentCellId {
		#region Implementation of ICellGroupId

		public Guid CellGroupId { get; set; }

		#endregion

		#region Implementation of IExperimentCellId

		public Guid ExperimentCellId { get; set; }

		#endregion

		/// <summary>
		/// Parallels AssignCell.AutoAssigned: it is false unless set, so a removal counts as manual
		/// by default.
		/// </summary>
		public bool AutoRemoved { get; set; }
	}
}
