/*
 * Command for the experiment definition aggregate that sets the upper plunger material of a cell
 * group's composition by material id and name. It has the same members as the sealing ring
 * command, so the command type alone picks the slot.
 */
#region using

using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composition;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;

#endregion


namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellsComposition
{
	[BelongsToAggregate(typeof(ExperimentDefinitionAggregate))]
	public class ChangeCellsCompositionUpperPlunger : CommandBase, ICellsComposition, ICellGroupId
	{
		#region Implementation of ICellsComposition

		/// <summary>
		/// The class declares a single CellGroupId, and that one property also serves ICellGroupId.
		/// </summary>
		public Guid CellGroupId { get; set; }
		public Guid MaterialId { get; set; }
		public string Name { get; set; }

		#endregion
	}
}
