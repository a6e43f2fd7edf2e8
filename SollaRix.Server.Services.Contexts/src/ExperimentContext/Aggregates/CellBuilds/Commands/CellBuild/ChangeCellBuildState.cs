/*
 * Command that sets a cell build's test cell state, marked as belonging to CellBuildAggregate.
 */
#region

using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild.Components;

#endregion

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Commands.CellBuild
{
    [BelongsToAggregate(typeof(Aggregate.CellBuildAggregate))]
    public class ChangeCellBuildState : CommandBase, ITestCellStateEnum
    {
        /// <summary>
        /// Nullable, so a command can arrive with no state at all, while CellBuildStateChanged
        /// carries a non-nullable value.
        /// </summary>
        public TestCellStateEnum? TestCellStateEnum { get; set; }
    }
}
