/*
 * Keeps a per-experiment read model current by consuming events from the experiment definition,
 * execution and execution-channel aggregates through a catch-up subscription, and pushes client
 * notifications about the changes. The constructor registers the projection and wires one typed
 * handler per event type; the untyped handler is set as the subscription's NotProcessedCallback.
 * Each handler looks up the Experiment row whose ResponseId equals the event's aggregate id (or,
 * for error-log events, its execution id), mutates it, upserts it and then usually sends a
 * notification. Two counters are kept apart: VersionNumber follows definition events and
 * VersionNumberExperimentExecution follows execution events. Handlers using Single throw when the
 * row is missing, while the SingleOrDefault ones return without writing.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Experiments;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.Experiment;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellGroup;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsAssembly;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.SyncExperimentTestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Events;
using MediatR;
using CellGroupCreated = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellGroup.CellGroupCreated;
using INotification = SollaRix.Server.Contract.Notification.SignalR.INotification;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.Experiments;

/// <summary>
/// Projection built on CatchupReadModelBuilderBase; the base receives the subscription, logger and
/// mediator, and this class supplies the event-to-row mapping.
/// </summary>
public class ExperimentReadModelBuilder : CatchupReadModelBuilderBase
{
    /// <summary>
    /// Outgoing notification channel used to tell clients about changes; handlers call it after the
    /// read model has been upserted, except in the execution-state handler.
    /// </summary>
    private readonly INotification _context;
    /// <summary>
    /// Every handler reads through Get() and filters in memory by ResponseId, so each event costs a
    /// scan of the returned rows.
    /// </summary>
    private readonly IReadModelReader<Experiment> _reader;
    private readonly ILogger<ExperimentReadModelBuilder> _logger;
    private readonly IReadModelWriter<Experiment> _writer;

    public ExperimentReadModelBuilder(
        ILogger<ExperimentReadModelBuilder> logger,
        IReadModelWriter<Experiment> writer,
        IReadModelReader<Experiment> reader,
        ICatchupSubscriptionHandler subscription,
        IAggregatePositionRepository<ExperimentReadModelBuilder> position,
        INotification context,
        IMediator mediator) : base(subscription, logger, mediator)
    {
        _logger = logger;
        _writer = writer;
        _reader = reader;
        _context = context;

        // Declares which aggregate streams feed this projection and hands over the position
        // repository, which the base presumably uses to resume from the last processed point; an
        // event type's aggregate must be listed here for its handler to see it.
        this.Register<ExperimentReadModelBuilder>(position,
            new ProjectionSettings(
                new List<Type>
                {
                    typeof(ExperimentExecutionAggregate),
                    typeof(ExperimentExecutionChannelAggregate),
                    typeof(ExperimentDefinitionAggregate),
                },
                typeof(ExperimentReadModelBuilder)));
        // Set before the typed handlers are registered, so events this subscription reports as not
        // processed fall back to the version-only update below.
        subscription.NotProcessedCallback = this.HandleAsync;
        // Each registration binds one event type to its HandleAsync overload by overload
        // resolution; removing a line sends that event type to nowhere or to the fallback, and it
        // then only bumps a version number.
        subscription.RegisterEventHandler<ExperimentCreated>(HandleAsync);
        subscription.RegisterEventHandler<ExperimentRenamed>(HandleAsync);
        subscription.RegisterEventHandler<ExperimentRefIdChanged>(HandleAsync);
        subscription.RegisterEventHandler<ExperimentDescriptionChanged>(HandleAsync);
        subscription.RegisterEventHandler<ExperimentDeleted>(HandleAsync);
        subscription.RegisterEventHandler<ExperimentStarted>(HandleAsync);
        subscription.RegisterEventHandler<ExperimentStateChanged>(HandleAsync);
        subscription.RegisterEventHandler<CellGroupCreated>(HandleAsync);
        subscription.RegisterEventHandler<CellGroupDeleted>(HandleAsync);
        subscription.RegisterEventHandler<StateChangedExperimentExecution>(HandleAsync);
        subscription.RegisterEventHandler<ExperimentPercentageChanged>(HandleAsync);
        subscription.RegisterEventHandler<CellAdded>(HandleAsync);
        subscription.RegisterEventHandler<ExperimentTestCellStateChanged>(HandleAsync);
        subscription.RegisterEventHandler<LastErrorLogVisible>(HandleAsync);
        subscription.RegisterEventHandler<LastErrorLogHidden>(HandleAsync);
        subscription.RegisterEventHandler<CellGroupCellProcessingFinished>(HandleAsync);
        subscription.RegisterEventHandler<DuplicateExperimentFinished>(HandleAsync);
    }

    /// <summary>
    /// Fallback that only advances a version counter, chosen by the event's aggregate type name:
    /// definition events set VersionNumber, execution events set VersionNumberExperimentExecution,
    /// and events from the execution-channel aggregate change nothing. A missing row is ignored
    /// rather than thrown.
    /// </summary>
    private async Task HandleAsync(IAggregateEvent @event)
    {
        if (@event.Identification.TypeName == nameof(ExperimentDefinitionAggregate))
        {
            // SingleOrDefault still throws if two rows share the same ResponseId; ResponseId is
            // expected to be unique per experiment.
            var item = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.AggregateId);
            if (item != null)
            {
                item.VersionNumber = @event.VersionNumber;
                await _writer.UpsertAsync(item).ConfigureAwait(false);
            }
        }

        if (@event.Identification.TypeName == nameof(ExperimentExecutionAggregate))
        {
            var item = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.AggregateId);
            if (item != null)
            {
                item.VersionNumberExperimentExecution = @event.VersionNumber;
                await _writer.UpsertAsync(item).ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Records the new definition version and tells clients which test cell in which cell group
    /// changed, carrying the version so clients can order updates.
    /// </summary>
    private async Task HandleAsync(ExperimentTestCellStateChanged @event)
    {
        var item = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        item.VersionNumber = @event.VersionNumber;
        await _writer.UpsertAsync(item).ConfigureAwait(false);

        await _context.NotifyAsync(new ExperimentTestCellStateChangedMessage
        {
            TestCellId = @event.TestCellId,
            ExperimentVersionNumber = @event.VersionNumber,
            ExperimentId = @event.AggregateId,
            CellGroupId = @event.CellGroupId,
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Same pattern as the test-cell handler, but the message only identifies the cell group whose
    /// processing finished.
    /// </summary>
    private async Task HandleAsync(CellGroupCellProcessingFinished @event)
    {
        var item = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        item.VersionNumber = @event.VersionNumber;
        await _writer.UpsertAsync(item).ConfigureAwait(false);

        await _context.NotifyAsync(new ExperimentCellProcessingFinishedMessage
        {
            ExperimentId = @event.AggregateId, CellGroupId = @event.CellGroupId,
            ExperimentVersionNumber = @event.VersionNumber,
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Marks the last-error log of one channel as visible in the per-channel list and sends the
    /// full experiment state. The row is located by ExperimentExecutionId, so execution ids must
    /// match the experiment's ResponseId for this to find anything.
    /// </summary>
    private async Task HandleAsync(LastErrorLogVisible @event)
    {
        var exp = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.ExperimentExecutionId);
        if (exp == null)
        {
            return;
        }

        _logger.LogDebug(
            "ExperimentReadModel, got LastErrorLogVisible event, experiment:{ExpId}, visible:{Visible}, channelId:{ChannelId}",
            @event.ExperimentExecutionId, true, @event.ChannelId);
        // Upsert by ChannelId: a channel not yet in the list is appended, otherwise its existing
        // entry is flipped, so the list holds at most one entry per channel as long as all writes
        // go through these two handlers.
        if (exp.LastChannelErrorVisibleList.All(item => item.ChannelId != @event.ChannelId))
        {
            exp.LastChannelErrorVisibleList.Add(new LastChannelErrorVisible
            {
                ChannelId = @event.ChannelId, IsVisible = true,
            });
        }
        else
        {
            // Single here relies on the one-entry-per-channel rule above; a duplicated ChannelId
            // in stored data would throw.
            exp.LastChannelErrorVisibleList.Single(item => item.ChannelId == @event.ChannelId).IsVisible = true;
        }

        await _writer.UpsertAsync(exp).ConfigureAwait(false);

        // The message carries the whole visibility list, not just the changed channel, so clients
        // can replace their copy wholesale.
        await _context.NotifyAsync(new ExperimentStateMessage
        {
            ExperimentId = @event.ExperimentExecutionId,
            State = exp.State,
            VersionNumber = exp.VersionNumber,
            LastChannelErrorVisibleList = exp.LastChannelErrorVisibleList,
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Mirror of the visible handler with IsVisible false; a hide for an unknown channel still adds
    /// an entry, so the channel becomes known with visibility off.
    /// </summary>
    private async Task HandleAsync(LastErrorLogHidden @event)
    {
        var exp = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.ExperimentExecutionId);
        if (exp == null)
        {
            return;
        }

        _logger.LogDebug(
            "ExperimentReadModel, got LastErrorLogVisible event, experiment:{ExpId}, visible:{Visible}, channelId:{ChannelId}",
            @event.ExperimentExecutionId, false, @event.ChannelId);
        if (exp.LastChannelErrorVisibleList.All(item => item.ChannelId != @event.ChannelId))
        {
            exp.LastChannelErrorVisibleList.Add(new LastChannelErrorVisible
            {
                ChannelId = @event.ChannelId, IsVisible = false,
            });
        }
        else
        {
            exp.LastChannelErrorVisibleList.Single(item => item.ChannelId == @event.ChannelId).IsVisible = false;
        }

        await _writer.UpsertAsync(exp).ConfigureAwait(false);

        await _context.NotifyAsync(new ExperimentStateMessage
        {
            ExperimentId = @event.ExperimentExecutionId,
            State = exp.State,
            VersionNumber = exp.VersionNumber,
            LastChannelErrorVisibleList = exp.LastChannelErrorVisibleList,
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Translates execution states into experiment states: Starting stays Starting, Started becomes
    /// Running, Stopping stays Stopping, Stopped becomes Finished. Any other state only updates
    /// VersionNumberExperimentExecution and sends nothing. For example, a Started event at version
    /// 7 sets the execution counter to 7, State to Running, and sends one state message.
    /// </summary>
    private async Task HandleAsync(StateChangedExperimentExecution @event)
    {
        var exp = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.AggregateId);
        if (exp == null)
        {
            return;
        }

        // The message's VersionNumber is the definition counter, not the execution version just
        // stored.
        exp.VersionNumberExperimentExecution = @event.VersionNumber;
        if (@event.State == ExperimentExecutionSimpleState.Starting)
        {
            exp.State = ExperimentState.Starting;
            await _context.NotifyAsync(new ExperimentStateMessage
            {
                ExperimentId = @event.AggregateId,
                State = exp.State,
                VersionNumber = exp.VersionNumber,
                LastChannelErrorVisibleList = exp.LastChannelErrorVisibleList,
            }).ConfigureAwait(false);
        }

        if (@event.State == ExperimentExecutionSimpleState.Started)
        {
            exp.State = ExperimentState.Running;
            await _context.NotifyAsync(new ExperimentStateMessage
            {
                ExperimentId = @event.AggregateId,
                State = exp.State,
                VersionNumber = exp.VersionNumber,
                LastChannelErrorVisibleList = exp.LastChannelErrorVisibleList,
            }).ConfigureAwait(false);
        }

        if (@event.State == ExperimentExecutionSimpleState.Stopping)
        {
            exp.State = ExperimentState.Stopping;
            await _context.NotifyAsync(new ExperimentStateMessage
            {
                ExperimentId = @event.AggregateId,
                State = exp.State,
                VersionNumber = exp.VersionNumber,
                LastChannelErrorVisibleList = exp.LastChannelErrorVisibleList,
            }).ConfigureAwait(false);
        }

        if (@event.State == ExperimentExecutionSimpleState.Stopped)
        {
            exp.State = ExperimentState.Finished;
            await _context.NotifyAsync(new ExperimentStateMessage
            {
                ExperimentId = @event.AggregateId,
                State = exp.State,
                VersionNumber = exp.VersionNumber,
                LastChannelErrorVisibleList = exp.LastChannelErrorVisibleList,
            }).ConfigureAwait(false);
        }

        // A single upsert after whichever branch ran; each notification above is sent before this
        // write completes.
        await _writer.UpsertAsync(exp).ConfigureAwait(false);
    }

    /// <summary>
    /// Keeps a running cell-group count; the count relies on each create and delete being applied
    /// exactly once, since nothing recomputes it from the definition.
    /// </summary>
    private Task HandleAsync(CellGroupDeleted @event)
    {
        var item = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        item.VersionNumber = @event.VersionNumber;
        // No lower bound is enforced here, so a delete without a matching create would drive the
        // count below zero.
        item.NumberOfCellGroups--;
        return _writer.UpsertAsync(item);
    }

    /// <summary>
    /// Counterpart of the delete handler; created and deleted together keep NumberOfCellGroups
    /// equal to live groups.
    /// </summary>
    private Task HandleAsync(CellGroupCreated @event)
    {
        var item = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        item.VersionNumber = @event.VersionNumber;
        item.NumberOfCellGroups++;
        return _writer.UpsertAsync(item);
    }

    /// <summary>
    /// Records the new definition version and tells clients which cell was added to which cell
    /// group.
    /// </summary>
    private async Task HandleAsync(CellAdded @event)
    {
        var item = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        item.VersionNumber = @event.VersionNumber;
        await _writer.UpsertAsync(item).ConfigureAwait(false);

        await _context.NotifyAsync(new ExperimentCellAddedMessage
        {
            ExperimentId = @event.AggregateId,
            CellGroupId = @event.CellGroupId,
            ExperimentCellId = @event.ExperimentCellId,
            ExperimentVersionNumber = @event.VersionNumber,
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// The definition's readiness flag selects between the two definition states: true gives
    /// DefinitionComplete, false gives InDefinition. This overwrites any execution-driven state
    /// such as Running.
    /// </summary>
    private async Task HandleAsync(ExperimentStateChanged @event)
    {
        var exp = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        exp.VersionNumber = @event.VersionNumber;
        if (@event.IsExperimentDefinitionReadyForStart)
        {
            exp.State = ExperimentState.DefinitionComplete;
        }
        else
        {
            exp.State = ExperimentState.InDefinition;
        }

        await _writer.UpsertAsync(exp).ConfigureAwait(false);

        // The event's VersionNumber equals exp.VersionNumber at this point, since it was assigned
        // above.
        var item = new ExperimentStateMessage
        {
            ExperimentId = @event.AggregateId,
            State = exp.State,
            VersionNumber = @event.VersionNumber,
            LastChannelErrorVisibleList = exp.LastChannelErrorVisibleList,
        };
        await _context.NotifyAsync(item).ConfigureAwait(false);
    }

    /// <summary>
    /// Sets Starting from the definition side; the execution-state handler may later move it on to
    /// Running or Finished.
    /// </summary>
    private async Task HandleAsync(ExperimentStarted @event)
    {
        var exp = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        exp.VersionNumber = @event.VersionNumber;
        exp.State = ExperimentState.Starting;

        await _writer.UpsertAsync(exp).ConfigureAwait(false);
        await _context.NotifyAsync(new ExperimentStateMessage
        {
            ExperimentId = @event.AggregateId,
            State = exp.State,
            VersionNumber = @event.VersionNumber,
            LastChannelErrorVisibleList = exp.LastChannelErrorVisibleList,
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Updates only the reference id and version; no notification is sent, so clients learn of it
    /// only by re-reading.
    /// </summary>
    private Task HandleAsync(ExperimentRefIdChanged @event)
    {
        var exp = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);

        exp.VersionNumber = @event.VersionNumber;
        exp.RefId = @event.RefId;
        return _writer.UpsertAsync(exp);
    }

    private Task HandleAsync(ExperimentDescriptionChanged @event)
    {
        var exp = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);

        exp.VersionNumber = @event.VersionNumber;
        exp.Description = @event.Description;
        return _writer.UpsertAsync(exp);
    }

    /// <summary>
    /// Removes the row without notifying; later events for this aggregate that use Single will
    /// throw because the row no longer exists.
    /// </summary>
    private Task HandleAsync(ExperimentDeleted @event)
    {
        var exp = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        return _writer.DeleteAsync(exp);
    }

    private Task HandleAsync(ExperimentRenamed @event)
    {
        var exp = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        exp.VersionNumber = @event.VersionNumber;
        exp.Name = @event.Name;
        return _writer.UpsertAsync(exp);
    }

    /// <summary>
    /// Builds the row directly from the event, so ResponseId starts equal to AggregateId, which
    /// every later lookup depends on. Upsert also overwrites an existing row if the event is
    /// replayed.
    /// </summary>
    private async Task HandleAsync(ExperimentCreated @event)
    {
        await _writer
            .UpsertAsync(new Experiment(@event.AggregateId, @event.VersionNumber, @event.Name, @event.RefId,
                @event.Description, @event.Created)).ConfigureAwait(false);

        await _context.NotifyAsync(new ExperimentCreatedMessage { ExperimentId = @event.AggregateId })
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Stores the progress percentage and bumps the execution counter; an unknown aggregate is
    /// ignored.
    /// </summary>
    private async Task HandleAsync(ExperimentPercentageChanged @event)
    {
        var item = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.AggregateId);
        if (item == null)
        {
            return;
        }

        item.VersionNumberExperimentExecution = @event.VersionNumber;
        item.Percentage = @event.Percentage;
        await _writer.UpsertAsync(item).ConfigureAwait(false);

        // The message takes the experiment id and name from the event payload, while the row was
        // found by the event's aggregate id.
        await _context.NotifyAsync(new ExperimentPercentageAddedMessage
        {
            ExperimentId = @event.ExperimentId, ExperimentName = @event.ExperimentName, Percentage = @event.Percentage,
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Records the version of the experiment produced by duplication and signals clients that the
    /// copy is finished, identifying it by its own aggregate id.
    /// </summary>
    private async Task HandleAsync(DuplicateExperimentFinished @event)
    {
        var item = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        item.VersionNumber = @event.VersionNumber;
        await _writer.UpsertAsync(item).ConfigureAwait(false);
        await _context
            .NotifyAsync(new ExperimentCopyFinishedMessage { DuplicatedExperimentId = @event.AggregateId })
            .ConfigureAwait(false);
    }
}
