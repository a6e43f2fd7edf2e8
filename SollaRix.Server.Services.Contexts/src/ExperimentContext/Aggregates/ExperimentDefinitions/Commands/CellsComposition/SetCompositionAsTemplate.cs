/*
 * Command for the experiment definition aggregate that refers to a cell group's composition to be
 * set as a template. It carries only the group id, so no composition data travels with it.
 */
#region using

using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;

#endregion


namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellsComposition
{
	[BelongsToAggregate(typeof(ExperimentDefinitionAggregate))]
	public class SetCompositionAsTemplate : CommandBase, ICellGroupId
	{
		#region Implementation of ICellGroupId

		public Guid CellGroupId { get; set; }

		#endregion
	}
}
