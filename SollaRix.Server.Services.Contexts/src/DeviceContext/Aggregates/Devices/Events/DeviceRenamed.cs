/*
 * Event carrying a device's new name and the ids of its channels; the id list starts empty.
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events
{
    public class DeviceRenamed : EventBase
    {
        public string DeviceName { get; set; }
        public IList<Guid> ChannelIds { get; set; } = new List<Guid>();
    }
}
