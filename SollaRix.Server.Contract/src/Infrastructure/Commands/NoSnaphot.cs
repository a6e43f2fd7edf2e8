namespace SollaRix.Server.Contract.Infrastructure.Commands;

/// <summary>
/// The snapshot of an aggregate that takes none: its state always comes from replaying all of its
/// events, and the snapshot worker stops for it.
/// </summary>
public class NoSnaphot : SnapshotBase
{
    public override bool AllowSnapshots => false;

    public override int NumberOfEventsBeforeSnapshot => 0;
}
