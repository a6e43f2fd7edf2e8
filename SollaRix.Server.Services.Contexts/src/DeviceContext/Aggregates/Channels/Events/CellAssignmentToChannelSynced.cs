/*
 * Event that mirrors the five properties of SyncCellAssignmentToChannel one for one, with ordinary
 * setters instead of init-only ones and no DeviceId.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events
{
    public class CellAssignmentToChannelSynced : EventBase
    {
        public Guid ExperimentId { get; set; }
        public Guid CellGroupId { get; set; }
        public Guid ExperimentCellId { get; set; }
        public bool AutoAssigned { get; set; }
        public bool IsAssignable { get; set; }
    }
}
