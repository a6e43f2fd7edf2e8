/*
 * Immutable notification record for a device channel's board and firmware details; its init-only
 * properties fix every value once the object initializer finishes.
 */
using System;

namespace SollaRix.Server.Contract.Notification.SignalR.Device
{
    public record DeviceChannelBoardInfoChangedMessage : IConcurrentSignalRMessage
    {
        public Guid DeviceId { get; init; }
        public Guid ChannelId { get; init; }
        /// <summary>
        /// Kept as a string, so no date parsing or checking happens in this record.
        /// </summary>
        public string FirmwareDate { get; init; }
        public string FirmwareVersion { get; init; }
        public string ChannelBoardId { get; init; }
        public string ChannelBoardRevision { get; init; }
    }
}
