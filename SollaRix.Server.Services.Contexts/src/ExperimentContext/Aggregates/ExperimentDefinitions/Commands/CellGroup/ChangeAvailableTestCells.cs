/*
 * Command for the experiment definition aggregate, bound to it by its attribute. It carries a cell
 * group id, a new cell count, and the reusable test cells given as IdHash entries.
 */
#region using

using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;

#endregion


namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellGroup {
	[BelongsToAggregate(typeof(ExperimentDefinitionAggregate))]
	public class ChangeAvailableTestCells : CommandBase, ICellGroupId, IReusableTestCells, ICellGroupNumberOfCells {
		#region Implementation of ICellGroupId

		public Guid CellGroupId { get; set; }

		#endregion

		#region Implementation of IReusableTestCells

		/// <summary>
		/// This list has no initializer, unlike the one in ChangeCellGroupNumberOfCellsInternal, so
		/// it stays null unless the sender sets it.
		/// </summary>
		public IList<IdHash> ReusableTestCells { get; set; }

		#endregion

		#region Implementation of ICellGroupNumberOfCells

		public int NumberOfCells { get; set; }

		#endregion
	}
}
