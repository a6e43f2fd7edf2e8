/*
 * Event data for a test cell state transition. It holds the transition value, a TestCellStateEnum
 * value and an AcceptableTestCellTransitionsEnum value, tagged with the experiment and cell build
 * ids.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCell
{
    public class TestCellStateChanged : EventBase
    {
        public TestCellTransitionEnum            TestCellTransitionEnum            { get; set; }
        public TestCellStateEnum                 TestCellStateEnum                 { get; set; }
        public AcceptableTestCellTransitionsEnum AcceptableTestCellTransitionsEnum { get; set; }
        public Guid                              ExperimentId                      { get; set; }
        public Guid CellBuildId                { get; set; }
    }
}
