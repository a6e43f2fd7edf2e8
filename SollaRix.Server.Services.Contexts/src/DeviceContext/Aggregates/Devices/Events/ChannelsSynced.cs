/*
 * Event carrying the ids of the channels involved in a device's channel synchronization.
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events
{
    public class ChannelsSynced : EventBase
    {
        public IList<Guid> ChannelIds { get; set; }
    }
}
