/*
 * Event recording that an experiment cell was assigned to a channel on a device. It carries the
 * experiment, group, channel and device names alongside the ids, whether the assignment was
 * automatic, and whether a pat button is present.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsAssignment
{
    public class CellAssigned : EventBase, ICellGroupId
    {
        public string ExperimentName { get; set; }
        public Guid CellGroupId { get; set; }
        public string CellGroupName { get; set; }
        public Guid ExperimentCellId { get; set; }
        public string CellTag { get; set; }
        public Guid DeviceId { get; set; }
        public Guid ChannelId { get; set; }
        public bool AutoAssigned { get; set; }
        public bool HasPatButton { get; set; }
        public string ChannelName { get; set; }
        public string DeviceName { get; set; }
    }
}
