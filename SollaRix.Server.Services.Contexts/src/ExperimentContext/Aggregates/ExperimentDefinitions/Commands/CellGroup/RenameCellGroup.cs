/*
 * Carries a request to give one cell group a new name: CellGroupId picks the group and Name holds
 * the replacement, and the attribute ties the command to ExperimentDefinitionAggregate.
 */
#region using

using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;

#endregion


namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellGroup
{
	/// <summary>
	/// Renames a cell group. CellGroupId sits outside the ICellGroupName region.
	/// </summary>
	[BelongsToAggregate(typeof(ExperimentDefinitionAggregate))]
	public class RenameCellGroup : CommandBase, ICellGroupName, ICellGroupId
	{
		#region Implementation of ICellGroupName

		/// <summary>
		/// Plain settable text that this class neither trims nor checks.
		/// </summary>
		public string Name { get; set; }

		#endregion

		#region Implementation of ICellGroupId

		public Guid CellGroupId { get; set; }

		#endregion
	}
}
