/*
 * Command for the experiment definition aggregate that names a cell group to delete. The group id
 * is its only payload, so everything removed is found from that id.
 */
#region using

using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;

#endregion


namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellGroup
{
	[BelongsToAggregate(typeof(ExperimentDefinitionAggregate))]
	public class DeleteCellGroup : CommandBase, ICellGroupId
	{
		#region Implementation of ICellGroupId

		public Guid CellGroupId { get; set; }

		#endregion
	}
}
