/*
 * Event recording that a cell build was disassembled, with the state it was left in.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Events.CellBuild
{
    public class CellBuildDisassembled : EventBase
    {
        public TestCellStateEnum TestCellStateEnum { get; set; }
    }
}
