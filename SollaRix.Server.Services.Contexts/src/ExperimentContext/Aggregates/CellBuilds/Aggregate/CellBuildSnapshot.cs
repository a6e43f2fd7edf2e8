/*
 * Mutable state of one cell build, filled by the aggregate's hydrators from events and exposed
 * through its Snapshot property.
 */
using SollaRix.Server.Contract.Connections.Query.TestCellInterface.Capabilities;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate;

public class CellBuildSnapshot: SnapshotBase
{
    public override bool AllowSnapshots => true;
    /// <summary>
    /// With snapshots enabled above, this override hands the base type a count of 20 events.
    /// </summary>
    public override int NumberOfEventsBeforeSnapshot => 20;

    public string CellTag { get; set; }
    public TestCellStateEnum? TestCellStateEnum { get; set; }
    public IList<ITestCellCapability> Capabilities { get; set; }
    public string ExperimentName { get; set; }
    public string CellGroupName { get; set; }
    public Guid ExperimentId { get; set; }
    public Guid CellGroupId { get; set; }
    public Guid ExperimentCellId { get; set; }
    public Guid TestCellId { get; set; }

    public int BuildNumber { get; set; }

    /// <summary>
    /// Only the disassembly hydrator sets this, to true, and the ChangeCellBuildState processor
    /// checks it.
    /// </summary>
    public bool IsDisassembled { get; set; }
}
