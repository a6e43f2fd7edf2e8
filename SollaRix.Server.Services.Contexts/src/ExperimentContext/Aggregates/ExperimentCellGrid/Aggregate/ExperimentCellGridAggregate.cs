/*
 * Keeps the display settings of one experiment's cell grid as an event-sourced aggregate whose
 * state lives in an ExperimentCellGridSnapshot. A grid is either created from a
 * CreateExperimentCellGrid command, which records an ExperimentCellGridCreated event, or rebuilt
 * by replaying stored events through the registered hydrators. A ChangeExperimentCellGridSettings
 * command goes through Process. Process records an ExperimentCellGridSettingsChanged event only
 * when at least one setting differs from the snapshot, and the matching Hydrate copies those
 * settings back into the snapshot.
 */
using FluentValidation;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentCellGrid.Events;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentCellGrids;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentCellGrid.Commands;
using FluentValidation.Results;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentCellGrid.Aggregate;

[Obsolete("CRUD Sourcing, umbauen")]
public class ExperimentCellGridAggregate
    : AggregateBase
{
    private ExperimentCellGridSnapshot _snapShot;

    /// <summary>
    /// Both public constructors chain here, so the snapshot exists and the processor and both
    /// hydrators are registered before any event is replayed or added.
    /// </summary>
    private ExperimentCellGridAggregate(ILogger logger)
        : base(logger)
    {
        this._snapShot = this.CreateSnapshot<ExperimentCellGridSnapshot>();
        this.RegisterProcessor<ChangeExperimentCellGridSettings>(this.Process);
        this.RegisterHydrator<ExperimentCellGridSettingsChanged>(this.Hydrate);
        this.RegisterHydrator<ExperimentCellGridCreated>(this.Hydrate);
    }

    public ExperimentCellGridAggregate(IEnumerable<IAggregateEvent> events, ILogger logger)
        : this(logger)
    {
        this.HydrateWith(events);
    }

    /// <summary>
    /// If the command fails validation, no ExperimentCellGridCreated event is recorded.
    /// </summary>
    public ExperimentCellGridAggregate(CreateExperimentCellGrid command, ILogger logger)
        : this(logger)
    {
        this.AddCommandValidations(command);
        if (!this.IsValid) return;

        var aggregateEvent = this.ToEvent<ExperimentCellGridCreated>(command);

        this.AddEvent(aggregateEvent);
    }

    public override ISnapshot Snapshot
    {
        get => this._snapShot;
        // Assigning a snapshot of any other type throws InvalidCastException from this cast.
        protected set => this._snapShot = (ExperimentCellGridSnapshot) value;
    }

    private void Process(ChangeExperimentCellGridSettings command)
    {
        // The seven fields compared here are the same seven that are copied into the event below
        // and back into the snapshot by Hydrate, so a new setting has to be added in all three
        // places. For example, with the default snapshot (sync and auto-scroll on), a command that
        // only turns auto-scroll off differs in one field and passes this check.
        if (this._snapShot.CellGridSettings.ChannelLogFilter == command.Settings.ChannelLogFilter
            && this._snapShot.CellGridSettings.ChannelLogIsExpanded == command.Settings.ChannelLogIsExpanded
            && this._snapShot.CellGridSettings.ChannelLogSeverity == command.Settings.ChannelLogSeverity
            && this._snapShot.CellGridSettings.GraphLayoutIndex == command.Settings.GraphLayoutIndex
            && this._snapShot.CellGridSettings.ShowGraphLabels == command.Settings.ShowGraphLabels
            && this._snapShot.CellGridSettings.IsSyncCharts == command.Settings.IsSyncCharts
            && this._snapShot.CellGridSettings.IsAutoScroll == command.Settings.IsAutoScroll
        )
        {
            this.AddValidationFailure(new ValidationFailure(nameof(ICommand.AggregateId),
                "No change in CellGridSettings detected.")
            { ErrorCode = "ExperimentCellGridAggregate_1", Severity = Severity.Info });
        }

        // Nothing is recorded once IsValid is false, so the snapshot keeps its current settings.
        if (!this.IsValid) return;

        var @event = this.ToEvent<ExperimentCellGridSettingsChanged>(command);


        @event.Settings.ChannelLogFilter = command.Settings.ChannelLogFilter;
        @event.Settings.ChannelLogIsExpanded = command.Settings.ChannelLogIsExpanded;
        @event.Settings.ChannelLogSeverity = command.Settings.ChannelLogSeverity;

        @event.Settings.GraphLayoutIndex = command.Settings.GraphLayoutIndex;
        @event.Settings.ShowGraphLabels = command.Settings.ShowGraphLabels;
        @event.Settings.IsSyncCharts = command.Settings.IsSyncCharts;
        @event.Settings.IsAutoScroll = command.Settings.IsAutoScroll;

        this.AddEvent(@event);
    }

    private void Hydrate(ExperimentCellGridCreated @event)
    {

        // Only the experiment id is taken, so the settings keep the defaults set on the snapshot's
        // CellGridSettings.
        this._snapShot.ExperimentId = @event.ExperimentId;

    }

    private void Hydrate(ExperimentCellGridSettingsChanged @event)
    {
        this._snapShot.CellGridSettings.ChannelLogFilter = @event.Settings.ChannelLogFilter;
        this._snapShot.CellGridSettings.ChannelLogIsExpanded = @event.Settings.ChannelLogIsExpanded;
        this._snapShot.CellGridSettings.ChannelLogSeverity = @event.Settings.ChannelLogSeverity;

        this._snapShot.CellGridSettings.GraphLayoutIndex = @event.Settings.GraphLayoutIndex;
        this._snapShot.CellGridSettings.ShowGraphLabels = @event.Settings.ShowGraphLabels;
        this._snapShot.CellGridSettings.IsSyncCharts = @event.Settings.IsSyncCharts;
        this._snapShot.CellGridSettings.IsAutoScroll = @event.Settings.IsAutoScroll;
    }
}


public class ExperimentCellGridSnapshot
    : SnapshotBase
{
    public override bool AllowSnapshots => true;

    // Number of events that, after which, a snapshot is included
    public override int NumberOfEventsBeforeSnapshot => 20;

    public Guid ExperimentId { get; set; }
    /// <summary>
    /// A new grid starts with chart sync and auto-scroll enabled, and these values stay until a
    /// settings-changed event is hydrated.
    /// </summary>
    public ExperimentCellGridSettings CellGridSettings { get; set; } = new ExperimentCellGridSettings
    { IsSyncCharts = true, IsAutoScroll = true };
}
