/*
 * Holds the state of an experiment definition that the aggregate reads when it builds events, such
 * as its name, completion and execution flags, cell groups, test cells and available cells. The
 * base-class overrides switch snapshotting on and set the threshold to 20 events. ScriptEntity and
 * TestCellEntity are plain mutable records with no behaviour of their own.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;

public class ExperimentDefinitionSnapshot : SnapshotBase
{
    /// <summary>
    /// These override SnapshotBase settings: snapshots are enabled, and the event threshold is 20.
    /// </summary>
    public override bool AllowSnapshots => true;
    public override int NumberOfEventsBeforeSnapshot => 20;

    /// <summary>
    /// For these bools and the DateTimeOffset below, default! simply gives false or the zero value.
    /// </summary>
    public bool IsExperimentDefinitionComplete { get; set; } = default!;
    public bool IsExperimentExecutionStarted { get; set; } = default!;
    public string ExperimentName { get; set; } = default!;
    public string ExperimentRefId { get; set; } = default!;
    public DateTimeOffset ExperimentCreated { get; set; } = default!;

    public bool HardwareDataReductionEnabled { get; set; }
    /// <summary>
    /// The collections start out empty, not null, so lookups such as CellGroups.Single work on a
    /// new snapshot and throw only because no item matches.
    /// </summary>
    public IList<CellGroupEntity> CellGroups { get; set; } = new List<CellGroupEntity>();
    public IList<TestCellEntity> TestCells { get; set; } = new List<TestCellEntity>();
    public IList<AvailableTestCellEntity> AvailableCells { get; set; } = new List<AvailableTestCellEntity>();
}

public class ScriptEntity
{
    public Guid ComposerId { get; set; }
    public Guid ScriptId { get; set; }
    public bool IsComplete { get; set; }
    public int PositionInList { get; set; }
    public string ComposerName { get; set; } = null!;
    public Guid GraphColumnId { get; set; }
    public Guid GraphColumnTemplateId { get; set; }
    public ScriptTypeEnum ScriptType { get; set; }
    /// <summary>
    /// Every property except this one starts at its type default; this one starts at true.
    /// </summary>
    public bool IsProgressPossible { get; set; } = true;
}

/// <summary>
/// Holds the same tag, cell, group, transition, state and PAT-button fields that
/// ExperimentTestCellToCellGroupAdded carries, together with channel, device, auto-assignment and
/// inserted-state details.
/// </summary>
public class TestCellEntity
{
    public Guid TestCellId { get; set; }
    public string CellTag { get; set; } = default!;
    public Guid ExperimentCellId { get; set; }
    public Guid CellGroupId { get; set; }
    public Guid ChannelId { get; set; }
    public Guid DeviceId { get; set; }
    /// <summary>
    /// null! leaves the names unset until they are assigned, so read them only after they have been
    /// filled in.
    /// </summary>
    public string ChannelName { get; set; } = null!;
    public string DeviceName { get; set; } = null!;
    public AcceptableTestCellTransitionsEnum AcceptableTestCellTransitions { get; set; }
    public TestCellStateEnum TestCellStateEnum { get; set; }
    public bool HasPatButton { get; set; }
    public bool AutoAssigned { get; set; }
    public InsertedStateEnum InsertedStateEnum { get; set; }
}
