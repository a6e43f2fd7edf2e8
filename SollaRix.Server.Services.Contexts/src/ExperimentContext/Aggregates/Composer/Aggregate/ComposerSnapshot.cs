/*
 * Holds the composer aggregate's state in serializable form for snapshotting: its script, steps,
 * experiment and cell group links, lock and completion flags, limits and a delay counter. It opts
 * into snapshots with a threshold of 40 events.
 */
using System;
using System.Collections.ObjectModel;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Script;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Bases;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;

public class ComposerSnapshot : SnapshotBase
{
    /// <summary>
    /// Steps starts as an empty collection, so a new snapshot never holds null Steps unless the
    /// setter assigns null.
    /// </summary>
    public ComposerSnapshot()
    {
        Steps = new ObservableCollection<IComposerStep>();
    }

    public override bool AllowSnapshots => true;
    /// <summary>
    /// This is the event count that the snapshot base class uses as the snapshot interval.
    /// </summary>
    public override int NumberOfEventsBeforeSnapshot => 40;

    public DefaultScript Script { get; set; }
    public bool IsComplete { get; set; } = false;

    public ObservableCollection<IComposerStep> Steps { get; set; }

    public bool IsExperimentComposer { get; set; } = false;
    public Guid ExperimentId { get; set; }
    public Guid CellGroupId { get; set; }
    public bool IsLocked { get; set; } = false;

    /// <summary>
    /// Each limit value is nullable and kept apart from its own nullable SI prefix; null means the
    /// limit or prefix is unset.
    /// </summary>
    public decimal? MaxLimitV12 { get; set; }
    public SiPrefixEnum? SiPrefixMaxLimitV12 { get; set; }
    public decimal? MinLimitV12 { get; set; }
    public SiPrefixEnum? SiPrefixMinLimitV12 { get; set; }
    public decimal? LimitI { get; set; }
    public SiPrefixEnum? SiPrefixLimitI { get; set; }

    /// <summary>
    /// DelayCount starts at zero for a new snapshot.
    /// </summary>
    public int DelayCount { get; set; } = 0;
}
