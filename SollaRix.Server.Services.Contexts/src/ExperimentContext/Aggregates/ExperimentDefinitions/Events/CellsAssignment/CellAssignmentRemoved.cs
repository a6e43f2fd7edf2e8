/*
 * Event recording the removal of a cell's channel assignment, naming the device and channel. Its
 * flags record an already deleted or disassembled test cell, a pat button, and an automatic
 * assignment.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsAssignment
{
    public class CellAssignmentRemoved : EventBase, ICellGroupId
    {
        public Guid DeviceId { get; set; }
        public Guid ChannelId { get; set; }
        public Guid CellGroupId { get; set; }
        public Guid ExperimentCellId { get; set; }
        public bool IsTestCellAlreadyDeleted { get; set; }
        public bool IsAlreadyDisassembled { get; set; }
        public bool HasPatButton { get; set; }
        public bool WasAutoAssigned { get; set; }
    }
}
