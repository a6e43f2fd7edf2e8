using System;
using SollaRix.Server.Contract.Infrastructure.Streams.Events;
using SollaRix.Server.Contract.Logging;
using MessagePack;

namespace SollaRix.Server.Contract.Contexts.DeviceContext.Streams.DeviceLog
{
    /// <summary>
    /// The union numbers are written into serialized data. Renumbering them or swapping their types
    /// breaks reading of entries already stored.
    /// </summary>
    [MessagePackObject]
    [Union(0, typeof(ScriptResultMessage))]
    [Union(1, typeof(DeviceLogMessage))]
    [Union(2, typeof(ChannelDeviceLogEntry))]
    [Union(3, typeof(ScriptStateMessage))]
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
