/*
 * Command that replaces a cell build's tag, marked as belonging to CellBuildAggregate and
 * implementing ICellTag from the validator components.
 */
#region

using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild.Components;

#endregion

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Commands.CellBuild
{
    [BelongsToAggregate(typeof(Aggregate.CellBuildAggregate))]
    public class ChangeCellBuildTag : CommandBase, ICellTag
    {
        public string CellTag { get; set; }
    }
}
