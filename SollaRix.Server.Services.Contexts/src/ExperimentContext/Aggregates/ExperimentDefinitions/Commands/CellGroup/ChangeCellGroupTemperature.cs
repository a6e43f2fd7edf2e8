/*
 * Command for the experiment definition aggregate that sets a cell group's nominal temperature and
 * whether temperature is controlled, addressed by the group id.
 */
#region using

using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;

#endregion


namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellGroup
{
	[BelongsToAggregate(typeof(ExperimentDefinitionAggregate))]
	public class ChangeCellGroupTemperature : CommandBase, ICellGroupTemperature, ICellGroupId
	{
		#region Implementation of ICellGroupId

		public Guid CellGroupId { get; set; }

		#endregion

		#region Implementation of ICellGroupTemperature

		/// <summary>
		/// A double with no unit or range enforced here, so any value the sender supplies,
		/// including a negative one, passes through unchanged.
		/// </summary>
		public double NominalTemperature { get; set; }
		public bool ControlTemperature { get; set; }

		#endregion
	}
}
