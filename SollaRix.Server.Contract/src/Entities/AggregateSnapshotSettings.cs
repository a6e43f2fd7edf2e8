namespace SollaRix.Server.Contract.Entities;

/// <summary>
/// Snapshot bookkeeping of one aggregate: how many events it has and after how many a snapshot is
/// due. A snapshot is due each time the count reaches a multiple of NumberOfEventsBeforeSnapshot
/// (e.g. with 20: at 20, 40, 60 …); zero or less means never.
/// </summary>
public class AggregateSnapshotSettings
{
    public AggregateSnapshotSettings(Guid aggregateId)
    {
        AggregateId = aggregateId;
    }

    public Guid AggregateId { get; }

    public long NumberOfEventsCreated { get; set; }

    public int NumberOfEventsBeforeSnapshot { get; set; }

    public bool TakeSnapshot =>
        NumberOfEventsBeforeSnapshot > 0
        && NumberOfEventsCreated > 0
        && NumberOfEventsCreated % NumberOfEventsBeforeSnapshot == 0;
}
