/*
 * Event that mirrors the three ids of SyncCellExecutionToChannel, with public setters rather than
 * init-only ones.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events
{
    public class CellExecutionToChannelSynced : EventBase
    {
        public Guid ExperimentId { get; set; }
        public Guid CellGroupId { get; set; }
        public Guid ExperimentCellId { get; set; }
    }
}
