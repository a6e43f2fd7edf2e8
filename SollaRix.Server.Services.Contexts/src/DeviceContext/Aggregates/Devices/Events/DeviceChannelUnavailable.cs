/*
 * Event recording that the channel with the given id became unavailable on a device.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events
{
    public class DeviceChannelUnavailable : EventBase
    {
        public Guid ChannelId { get; set; }
    }
}
