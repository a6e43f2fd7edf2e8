namespace SollaRix.Server.Contract.Infrastructure.Commands;

/// <summary>
/// Base of the aggregates' snapshots. A snapshot is stored as an event; replaying it replaces the
/// aggregate's snapshot and continues at RestartWithVersionNumber (see AggregateBase.HydrateWith).
/// Each snapshot type says whether snapshots are taken and after how many events.
/// </summary>
public abstract class SnapshotBase : EventBase, ISnapshot
{
    public long RestartWithVersionNumber { get; set; }

    public abstract bool AllowSnapshots { get; }

    public abstract int NumberOfEventsBeforeSnapshot { get; }
}
