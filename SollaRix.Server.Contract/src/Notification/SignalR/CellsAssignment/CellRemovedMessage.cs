/*
 * Mutable class holding channel, device and cell identifiers, each with a public setter.
 */
using System;

namespace SollaRix.Server.Contract.Notification.SignalR.CellsAssignment
{
    public class CellRemovedMessage : IConcurrentSignalRMessage
    {
        public Guid ChannelId { get; set; }

        public Guid DeviceId { get; set; }

        public Guid CellId { get; set; }
    }
}
