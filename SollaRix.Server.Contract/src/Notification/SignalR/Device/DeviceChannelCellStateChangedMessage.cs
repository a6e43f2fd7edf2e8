/*
 * Immutable record reporting a channel cell's occupied and testing flags, keyed by device and
 * channel ids.
 */
using System;

namespace SollaRix.Server.Contract.Notification.SignalR.Device
{
    public record DeviceChannelCellStateChangedMessage : IConcurrentSignalRMessage
    {
        public Guid DeviceId { get; init; }
        public Guid ChannelId { get; init; }
        public string CellTag { get; init; }
        public bool IsOccupied { get; init; }
        public bool IsTesting { get; init; }
    }
}
