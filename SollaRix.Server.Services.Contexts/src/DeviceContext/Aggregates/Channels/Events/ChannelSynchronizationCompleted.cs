/*
 * Event that carries only a DeviceId, the same single field SynchonizeChannelComplete carries.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events
{
    public class ChannelSynchronizationCompleted : EventBase
    {
        public Guid DeviceId { get; set; }
    }
}
