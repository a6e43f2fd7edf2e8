/*
 * Immutable record that names a removed channel by its device id and channel id only.
 */
using System;

namespace SollaRix.Server.Contract.Notification.SignalR.Device
{
    public record DeviceChannelRemovedMessage : IConcurrentSignalRMessage
    {
        public Guid DeviceId { get; init; }
        public Guid ChannelId { get; init; }
    }
}
