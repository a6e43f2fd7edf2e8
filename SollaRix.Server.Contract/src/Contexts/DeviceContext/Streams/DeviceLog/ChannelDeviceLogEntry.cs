using System;
using SollaRix.Server.Contract.Infrastructure.Streams.Events;
using SollaRix.Server.Contract.Logging;
using MessagePack;

namespace SollaRix.Server.Contract.Contexts.DeviceContext.Streams.DeviceLog
{
    /// <summary>
    /// One log line of a device or, when ChannelId is set, of one of its channels.
    /// </summary>
    [MessagePackObject]
    public class ChannelDeviceLogEntry : StreamBase
    {
        [Key(1)]
        public Guid DeviceId { get; set; }

        [Key(2)]
        public Guid ChannelId { get; set; }

        [Key(3)]
        public LogSource Source { get; set; }

        /// <summary>
        /// Not serialized. It is worked out from ChannelId, so an unset ChannelId makes the entry
        /// device-level.
        /// </summary>
        [IgnoreMember]
        public bool IsChannelLog => ChannelId != default;

        [Key(5)]
        public string LogMessage { get; set; }

        [Key(6)]
        public LogSeverity Severity { get; set; }
    }
}
