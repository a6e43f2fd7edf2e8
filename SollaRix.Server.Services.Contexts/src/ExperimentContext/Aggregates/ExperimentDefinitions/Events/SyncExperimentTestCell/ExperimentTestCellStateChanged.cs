/*
 * Event reporting a test cell and its cell group by id, with a TestCellStateEnum value and an
 * AcceptableTestCellTransitionsEnum value, both enums coming from the imported SignalR
 * notification contract namespaces.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.SyncExperimentTestCell
{
    public class ExperimentTestCellStateChanged : EventBase
    {

        public Guid TestCellId { get; set; }
        public Guid CellGroupId { get; set; }
        public AcceptableTestCellTransitionsEnum AcceptableTestCellTransitionsEnum { get; set; }
        public TestCellStateEnum TestCellStateEnum { get; set; }
    }
}
