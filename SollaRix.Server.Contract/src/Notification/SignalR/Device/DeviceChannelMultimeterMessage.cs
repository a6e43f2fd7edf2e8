/*
 * Immutable record carrying six decimal multimeter readings for a single device channel.
 */
using System;

namespace SollaRix.Server.Contract.Notification.SignalR.Device
{
    public record DeviceChannelMultimeterMessage : IConcurrentSignalRMessage
    {
        public Guid DeviceId { get; init; }
        public Guid ChannelId { get; init; }
        /// <summary>
        /// The readings use decimal, so their values keep exact base-10 digits without binary
        /// floating-point rounding.
        /// </summary>
        public decimal V12 { get; init; }
        public decimal V1R { get; init; }
        public decimal V2R { get; init; }
        public decimal I12 { get; init; }
        public decimal I1R { get; init; }
        public decimal I2R { get; init; }
    }
}
