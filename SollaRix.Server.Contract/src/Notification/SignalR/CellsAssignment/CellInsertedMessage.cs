/*
 * Class with init-only properties giving a cell's tag and identifier plus the identifier and name
 * of its channel and device.
 */
using System;

namespace SollaRix.Server.Contract.Notification.SignalR.CellsAssignment
{
    public class CellInsertedMessage : IConcurrentSignalRMessage
    {
        public string CellTag { get; init; }

        public Guid ChannelId { get; init; }

        public Guid CellId { get; init; }

        public string ChannelName { get; init; }

        public Guid DeviceId { get; init; }
        public string DeviceName { get; init; }
    }
}
