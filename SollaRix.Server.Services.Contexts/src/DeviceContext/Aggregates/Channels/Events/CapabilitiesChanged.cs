/*
 * Event with a capability list and a DeviceId. Unlike the lists on the commands,
 * ChannelCapabilities has no initializer and starts null.
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events
{
    public class CapabilitiesChanged : EventBase
    {
        public IList<IChannelCapability> ChannelCapabilities { get; set; }
        public Guid DeviceId { get; set; }
    }
}
