/*
 * Carries a request to replace one cell group's description: CellGroupId picks the group and
 * Description holds the new text, and the attribute ties the command to
 * ExperimentDefinitionAggregate.
 */
#region using

using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;

#endregion


namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellGroup
{
	/// <summary>
	/// Command that replaces a cell group's description, naming the group by CellGroupId.
	/// </summary>
	[BelongsToAggregate(typeof(ExperimentDefinitionAggregate))]
	public class ChangeCellGroupDescription : CommandBase, ICellGroupDescription, ICellGroupId
	{
		#region Implementation of ICellGroupDescription

		/// <summary>
		/// Stored exactly as set, because nothing in this class checks it for null or empty text.
		/// </summary>
		public string   Description { get; set; }

        #endregion

        #region Implementation of ICellGroupId

        public Guid CellGroupId { get; set; }

        #endregion
    }
}
