/*
 * Immutable record reporting whether a device channel is testing, with an experiment id alongside
 * the flag.
 */
using System;

namespace SollaRix.Server.Contract.Notification.SignalR.Device
{
    public record DeviceChannelTestingStateChangedMessage : IConcurrentSignalRMessage
    {
        public Guid DeviceId { get; init; }
        public Guid ChannelId { get; init; }
        public bool IsTesting { get; init; }
        /// <summary>
        /// If never set, this stays Guid.Empty, the default for any unassigned Guid property.
        /// </summary>
        public Guid ExperimentId { get; init; }
    }
}
