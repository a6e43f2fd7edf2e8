/*
 * Event data signalling that script initialization has finished for a composer on one device
 * channel.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events
{
    public class ScriptInitCompleted : EventBase
    {
        public Guid ComposerId { get; set; }
        public Guid DeviceId { get; set; }
        public Guid ChannelId { get; set; }
    }
}
