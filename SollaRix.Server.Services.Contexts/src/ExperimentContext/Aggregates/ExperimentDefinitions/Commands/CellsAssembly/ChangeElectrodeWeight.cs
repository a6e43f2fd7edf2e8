/*
 * Command for the experiment definition aggregate that records the weight of one electrode of one
 * cell. It identifies the cell three ways: by cell group, by experiment cell and by test cell.
 */
#region using

using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;

#endregion


namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellsAssembly {
	[BelongsToAggregate(typeof(ExperimentDefinitionAggregate))]
	public class ChangeElectrodeWeight : CommandBase, ICellGroupId, IExperimentCellId, ICellElectrodeWeight, ITestCellId {
		/// <summary>
		/// A decimal with no range check here. CellEntity keeps a separate recorded flag beside
		/// each weight, and its completeness test reads only those flags.
		/// </summary>
		public decimal Weight { get; set; }

		/// <summary>
		/// Selects which of the cell's two electrodes the weight applies to.
		/// </summary>
		public ElectrodeTypeEnum Electrode { get; set; }

		#region Implementation of IExperimentCellId

		public Guid ExperimentCellId { get; set; }

		#endregion

		#region Implementation of ITestCellId

		public Guid TestCellId { get; set; }

		#endregion

		#region Implementation of ICellGroupId

		public Guid CellGroupId { get; set; }

		#endregion
	}
}
