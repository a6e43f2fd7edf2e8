/*
 * Event recording that a channel was created on a device, carrying its id, number, type, serial
 * number, path and capabilities plus the owning device's name.
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events
{
    public class ChannelCreated : EventBase
    {
        public Guid ChannelId { get; set; }
        public string? Name { get; set; }

        public int ChannelNumber { get; set; }

        public string DeviceName { get; set; }

        public ChannelType ChannelType { get; set; }
        public string? SerialNumber { get; set; }

        public string? Path { get; set; }

        public IList<IChannelCapability> Capabilities { get; set; }
    }
}
