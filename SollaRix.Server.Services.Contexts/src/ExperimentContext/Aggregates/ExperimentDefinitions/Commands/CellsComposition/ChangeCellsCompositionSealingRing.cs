/*
 * Command for the experiment definition aggregate that sets the sealing ring material of a cell
 * group's composition by material id and name. It has the same shape as
 * ChangeCellsCompositionUpperPlunger, so only the command type tells which slot changes.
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
	public class ChangeCellsCompositionSealingRing : CommandBase, ICellsComposition, ICellGroupId
	{
		#region Implementation of ICellsComposition

		/// <summary>
		/// The class declares a single CellGroupId, and that one property serves ICellGroupId as
		/// well.
		/// </summary>
		public Guid CellGroupId { get; set; }
		public Guid MaterialId { get; set; }
		public string Name { get; set; }

		#endregion
	}
}
