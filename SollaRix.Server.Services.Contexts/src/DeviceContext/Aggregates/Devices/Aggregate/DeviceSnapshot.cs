/*
 * Snapshot of a device aggregate's state: versions, channels keyed by Guid, the ids of unavailable
 * channels, name, detected controller target version and tester type.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate
{
    public class DeviceSnapshot : SnapshotBase
    {
        public override bool AllowSnapshots { get => true; }
        /// <summary>
        /// Snapshots are switched on, and 10 is the event count SnapshotBase reads for this
        /// setting.
        /// </summary>
        public override int NumberOfEventsBeforeSnapshot { get => 10; }

        public DeviceVersions DeviceVersions { get; set; }
        public IDictionary<Guid, ChannelEntity> Channels { get; set; } = new Dictionary<Guid, ChannelEntity>();
        /// <summary>
        /// The default is a HashSet, so adding the same channel id twice stores it once.
        /// </summary>
        public ICollection<Guid> ChannelsUnavailable { get; set; } = new HashSet<Guid>();
        public string DeviceName { get; set; } = default!;

        public Version? DetectedControllerTargetVersion { get; set; }

        public TesterType Type { get; set; }
    }
}
