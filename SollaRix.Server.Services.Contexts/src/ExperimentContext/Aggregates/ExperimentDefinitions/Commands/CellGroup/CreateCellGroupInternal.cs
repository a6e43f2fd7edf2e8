/*
 * Command for the experiment definition aggregate that creates a cell group in one message. It
 * carries the group's id, name, description, temperature settings and cell count, a material for
 * each component slot, reusable and new test cell ids, and per-cell properties. It implements the
 * same count, composition, reusable-cell, new-cell and property-list interfaces as
 * ChangeCellGroupNumberOfCellsInternal, so code written against those interfaces accepts either
 * command.
 */
#region using

using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composition;

#endregion


namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellGroup
{
	[BelongsToAggregate(typeof(ExperimentDefinitionAggregate))]
	public class CreateCellGroupInternal : CommandBase, ICellGroupDescription, ICellGroupName, ICellGroupTemperature,
	                                       ICellGroupNumberOfCells, ICellGroupId, IReusableTestCells,
	                                       ICellsCompositionInternal, INewTestCells, ITestCellsPropertiesList
	{
		#region Implementation of ICellGroupDescription

		public string Description { get; set; }

		#endregion

		#region Implementation of ICellGroupId

		public Guid CellGroupId { get; set; }

		#endregion

		#region Implementation of ICellGroupName

		public string Name { get; set; }

		#endregion

		#region Implementation of ICellGroupNumberOfCells

		public int NumberOfCells { get; set; }

		#endregion

		#region Implementation of ICellGroupTemperature

		public double NominalTemperature { get; set; }
		public bool ControlTemperature { get; set; }

		#endregion

		#region Implementation of IReusableTestCells

		/// <summary>
		/// This list has no initializer, so it is null unless set, whereas
		/// ChangeCellGroupNumberOfCellsInternal starts it empty. Code reading it through
		/// IReusableTestCells must allow for null here.
		/// </summary>
		public IList<IdHash> ReusableTestCells { get; set; }

		#endregion

		#region Implementation of ICellsCompositionInternal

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
		/// Starts as an empty list and is init-only, so it is never null unless an initializer
		/// assigns null.
		/// </summary>
		public IList<ITestCellPropertyEntity> TestCellsPropertiesList { get; init; } =
			new List<ITestCellPropertyEntity>();

		#endregion

		#region Implementation of INewTestCells

		/// <summary>
		/// Also has no initializer and so defaults to null, unlike the empty default in
		/// ChangeCellGroupNumberOfCellsInternal.
		/// </summary>
		public IList<Guid> NewTestCells { get; set; }

		#endregion
	}
}
