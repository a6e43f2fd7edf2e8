/*
 * Event recording a cell build's new test cell state as a non-nullable value.
 */
#region

using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;

#endregion

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Events.CellBuild
{
    public class CellBuildStateChanged : EventBase
    {
        public TestCellStateEnum TestCellStateEnum { get; set; }
    }
}
