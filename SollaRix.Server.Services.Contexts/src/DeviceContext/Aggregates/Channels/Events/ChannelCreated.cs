/*
 * Event that keeps the channel name, channel number, device id, device name and path from
 * CreateChannel, but not its capabilities, type or serial number.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events
{
    public class ChannelCreated : EventBase
    {
        public string ChannelName { get; set; }
        public int ChannelNumber { get; set; }
        public Guid DeviceId { get; set; }
        public string DeviceName { get; set; }
        public string Path { get; set; }
    }
}
