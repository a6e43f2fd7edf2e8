/*
 * Event with exactly the property set of ChannelCreated. Of SetChannelAvailable's many fields it
 * keeps only the channel name, channel number, device id, device name and path.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events
{
    public class ChannelAvailable : EventBase
    {
        public string ChannelName { get; set; }
        public int ChannelNumber { get; set; }
        public Guid DeviceId { get; set; }
        public string DeviceName { get; set; }
        public string Path { get; set; }
    }
}
