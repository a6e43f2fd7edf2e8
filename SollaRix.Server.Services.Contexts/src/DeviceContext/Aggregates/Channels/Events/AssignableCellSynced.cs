/*
 * Event with the same five fields as CellAssignmentToChannelSynced plus a DeviceId. All its
 * properties have public setters, unlike the init-only SyncCellAssignmentToChannel command.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events
{
    public class AssignableCellSynced : EventBase
    {
        public Guid DeviceId { get; set; }
        public Guid ExperimentId { get; set; }
        public Guid CellGroupId { get; set; }
        public Guid ExperimentCellId { get; set; }
        public bool AutoAssigned { get; set; }
        public bool IsAssignable { get; set; }
    }
}
