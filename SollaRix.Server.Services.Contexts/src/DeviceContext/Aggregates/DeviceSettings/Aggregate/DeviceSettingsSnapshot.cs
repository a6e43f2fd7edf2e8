/*
 * Snapshot state for DeviceSettingsAggregate: it holds the shutdown flag and enables snapshots
 * with a threshold of 10 events.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Aggregate;

public class DeviceSettingsSnapshot : SnapshotBase
{
    public override bool AllowSnapshots { get => true; }
    public override int NumberOfEventsBeforeSnapshot => 10;

    public bool DeviceShutdownTriggered { get; set; }
}
