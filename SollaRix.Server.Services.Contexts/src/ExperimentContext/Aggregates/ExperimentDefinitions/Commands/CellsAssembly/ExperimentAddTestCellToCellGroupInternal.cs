/*
 * Command for the experiment definition aggregate that adds a test cell to a cell group. It
 * carries the group, experiment cell and test cell ids, the cell tag, both electrode weights and
 * the reusability flag. It also carries the experiment and group names as text, plus two optional
 * enum values for the acceptable transition and the test cell state.
 */
#region using

using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;

#endregion


namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellsAssembly {
	[BelongsToAggregate(typeof(ExperimentDefinitionAggregate))]
	public class ExperimentAddTestCellToCellGroupInternal : CommandBase, ICellGroupId, IExperimentCellId, ICellTag,
	                                                        ITestCellId, IElectrode1Weight, IElectrode2Weight,
	                                                        IAcceptableTransitionsEnum, ITestCellStateEnum {
		public Guid TestCellId { get; set; }

		#region Implementation of ICellGroupId

		public Guid CellGroupId { get; set; }

		#endregion

		#region Implementation of IExperimentCellId

		public Guid ExperimentCellId { get; set; }

		#endregion

		/// <summary>
		/// Free text with no check here; on CellEntity an empty tag keeps IsDefinitionComplete
		/// false.
		/// </summary>
		public string CellTag { get; set; }

		public string ExperimentName { get; set; }

		public string CellGroupName { get; set; }

		/// <summary>
		/// Both weights travel as plain decimals with no recorded flags beside them, unlike
		/// CellEntity.
		/// </summary>
		public decimal Electrode1Weight { get; set; }

		public decimal Electrode2Weight { get; set; }

		public bool IsReusableCell { get; set; }

		/// <summary>
		/// Nullable, so null means no value was given, which is distinct from any member of the
		/// enum.
		/// </summary>
		public AcceptableTestCellTransitionsEnum? AcceptableTestCellTransitions { get; set; }

		/// <summary>
		/// Also nullable, with the same meaning for null.
		/// </summary>
		public TestCellStateEnum? TestCellStateEnum { get; set; }
	}
}
