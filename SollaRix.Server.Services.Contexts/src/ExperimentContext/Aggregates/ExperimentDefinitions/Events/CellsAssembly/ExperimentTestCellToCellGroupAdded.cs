/*
 * Event recording a test cell added to a cell group. It carries the cell's ids, optional tag,
 * experiment and group names, current state, acceptable transitions, and whether the cell has a
 * pat button.
 */
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsAssembly
{
    public class ExperimentTestCellToCellGroupAdded : EventBase
    {
        public Guid TestCellId { get; set; }
        public Guid CellGroupId { get; set; }
        public Guid ExperimentCellId { get; set; }
        /// <summary>
        /// This tag is nullable, unlike the name strings below it.
        /// </summary>
        public string? CellTag { get; set; }
        public string ExperimentName { get; set; }
        public string CellGroupName { get; set; }
        public AcceptableTestCellTransitionsEnum AcceptableTestCellTransitions { get; set; }
        public TestCellStateEnum TestCellStateEnum { get; set; }
        public bool HasPatButton { get; set; }

    }
}
