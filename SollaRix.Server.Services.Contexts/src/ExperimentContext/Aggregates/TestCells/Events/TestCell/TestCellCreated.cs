/*
 * Event data recorded when a test cell is created: its tag, type name, capability list, state
 * value and state machine, plus a PAT button flag and two integer hardware fields. Because it
 * implements ICellTag, code written against that interface can read CellTag without knowing this
 * event type.
 */
using System.Collections.Generic;
using SollaRix.Server.Contract.Connections.Query.TestCellInterface.Capabilities;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.StateMachine;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCell
{
    public class TestCellCreated : EventBase, ICellTag
    {
        public string      CellTag            { get; set; }
        public string      TypeName           { get; set; }
        public IList<ITestCellCapability> Capabilities { get; set; }
        public TestCellStateEnum    TestCellStateEnum  { get; set; }

        /// <summary>
        /// The state machine object travels next to the TestCellStateEnum value; the two are set
        /// independently.
        /// </summary>
        public ITestCellStateMachine TestCellStateMachine { get; set; }

        public bool    HasPatButton       { get; set; }
        public int     CellType           { get; set; }
        public int     Variant            { get; set; }
    }
}
