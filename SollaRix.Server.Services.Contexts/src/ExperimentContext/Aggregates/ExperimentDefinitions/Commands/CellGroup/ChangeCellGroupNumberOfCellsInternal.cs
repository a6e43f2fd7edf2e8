/*
 * Command for the experiment definition aggregate that changes how many cells a group has,
 * carrying everything for the change in one message. It holds the target count, the reusable
 * cells, the ids of new test cells, per-cell properties, a material for each component slot, and
 * the cells to remove. Its lists start empty, so a reader sees an empty list rather than null when
 * the sender adds nothing. CellsCompositionItem pairs a material id with its display name for each
 * slot.
 */
#region using

using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composition;

#endregion


namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellGroup
{
	[BelongsToAggregate(typeof(ExperimentDefinitionAggregate))]
	public class ChangeCellGroupNumberOfCellsInternal : CommandBase, ICellGroupNumberOfCells, ICellGroupId,
	                                                    IReusableTestCells, ICellsCompositionInternal, INewTestCells,
	                                                    ITestCellsPropertiesList, INumberOfCellsToRemove
	{
		#region Implementation of ICellGroupId

		public Guid CellGroupId { get; set; }

		#endregion

		#region Implementation of ICellGroupNumberOfCells

		public int NumberOfCells { get; set; }

		#endregion

		#region Implementation of IReusableTestCells

		/// <summary>
		/// Starts as an empty list, so a command built without reusable cells still exposes a list
		/// of zero items.
		/// </summary>
		public IList<IdHash> ReusableTestCells { get; set; } = new List<IdHash>();

		#endregion

		#region Implementation of ICellsCompositionInternal

		/// <summary>
		/// Each component slot is a reference that stays null when not set, while ElectrolyteVolume
		/// is a decimal and defaults to 0.
		/// </summary>
		public CellsCompositionItem Electrode1 { get; set; }
		public CellsCompositionItem Electrode2 { get; set; }
		public CellsCompositionItem Electrolyte { get; set; }
		public decimal ElectrolyteVolume { get; set; }
		public CellsCompositionItem InsulationSleeve { get; set; }
		public CellsCompositionItem SealingRing { get; set; }
		public CellsCompositionItem LowerPlunger { get; set; }
		public CellsCompositionItem UpperPlunger { get; set; }

		#endregion

		#region Implementation of ITestCellsPropertiesList

		/// <summary>
		/// Init-only, so the list object can be replaced only in an object initializer; items can
		/// still be added to it afterwards.
		/// </summary>
		public IList<ITestCellPropertyEntity> TestCellsPropertiesList { get; init; } =
			new List<ITestCellPropertyEntity>();

		#endregion

		#region Implementation of INewTestCells

		/// <summary>
		/// Starts empty like the reusable list, but it has a public setter, so a sender can replace
		/// it or set it to null.
		/// </summary>
		public IList<Guid> NewTestCells { get; set; } = new List<Guid>();

		#endregion

		#region Implementation of INumberOfCellsToRemove

		/// <summary>
		/// A count of cells to remove, kept separately from TestCellsToRemove; nothing here makes
		/// the two agree.
		/// </summary>
		public int          NumberOfCellsToRemove { get; set; }
		/// <summary>
		/// Get-only with an initializer, so the list instance never changes; ids are added to it
		/// rather than assigned.
		/// </summary>
		public IList<Guid>  TestCellsToRemove     { get; } = new List<Guid>();
		public bool         CopyExperimentFinish  { get; set; }

		#endregion
	}

	/// <summary>
	/// A material reference for one component slot: the material id plus the name shown for it.
	/// </summary>
	public class CellsCompositionItem
	{
		public Guid   MaterialId { get; set; }
		public string Name       { get; set; }
	}
}
