/*
 * Event recording that the channel with the given id was removed from a device.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events
{
    public class DeviceChannelRemoved : EventBase
    {
        public Guid ChannelId { get; set; }
    }
}
