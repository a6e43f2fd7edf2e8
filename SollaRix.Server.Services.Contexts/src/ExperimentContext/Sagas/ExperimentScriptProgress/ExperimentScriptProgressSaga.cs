/*
 * Maintains a read model of progress for each script of an experiment execution, with one live
 * publisher per entry. A creation event adds a Waiting, zero-percent entry for every script and
 * starts its publisher. Percentage and state events update the matching entry, push it to its
 * publisher and then store it, while a deletion event removes the entries and disposes their
 * publishers. AllReadmodelsLiveAsync rebuilds publishers from the stored entries. The concurrent
 * registry is shared by the handlers and by GetPublisher, which live-data consumers use to find a
 * publisher by experiment, cell and composer.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Streams.LiveData;
using SollaRix.Server.Contract.Infrastructure.Streams.LiveData.Data;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Events;
using JetBrains.Annotations;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentScriptProgress;

public class ExperimentScriptProgressSaga : SagaBase, ILiveDataRegistry
{
    private readonly IReadModelReader<ExperimentScriptProgress> _reader;
    /// <summary>
    /// Keyed by read-model entries, so whether a fetched entry finds its publisher depends on how
    /// ExperimentScriptProgress defines equality.
    /// </summary>
    private readonly ConcurrentDictionary<ExperimentScriptProgress, ScriptProgressPublisher> _registry;
    private readonly IReadModelWriter<ExperimentScriptProgress> _writer;

    public ExperimentScriptProgressSaga(
        ILogger<ExperimentScriptProgressSaga> logger,
        IReadModelWriter<ExperimentScriptProgress> writer,
        IReadModelReader<ExperimentScriptProgress> reader,
        ICatchupSubscriptionHandler subscription,
        IAggregatePositionRepository<ExperimentScriptProgressSaga> position,
        IMediator mediator, SagaSettings settings)
        : base(subscription, logger, mediator, settings)
    {
        _registry = new ConcurrentDictionary<ExperimentScriptProgress, ScriptProgressPublisher>();
        _writer = writer;
        _reader = reader;

        // Subscribes the saga to events of both aggregate types and passes the position repository
        // to the base registration.
        Register<ExperimentScriptProgressSaga>(position,
            new ProjectionSettings(new List<Type> { typeof(ExperimentExecutionChannelAggregate), typeof(ExperimentExecutionAggregate) },
                typeof(ExperimentScriptProgressSaga)));

        // Each registration routes one event type to the HandleAsync overload that takes that
        // type.
        subscription.RegisterEventHandler<ScriptPercentageChanged>(HandleAsync);
        subscription.RegisterEventHandler<StateChangedScriptExecution>(HandleAsync);
        subscription.RegisterEventHandler<ExecutionDeleted>(HandleAsync);
        subscription.RegisterEventHandler<ExperimentExecutionCreated>(HandleAsync);
    }

    private async Task RegisterAndStartPublisherAsync(ExperimentScriptProgress key)
    {
        var publisher = new ScriptProgressPublisher(Logger);
        // TryAdd returns false when an equal key is already registered; the new publisher is then
        // dropped without being started, and only an error is logged.
        var result = _registry.TryAdd(key, publisher);
        if (result)
        {
            // Starting stores the three ids that GetPublisher matches on and creates the
            // publisher's DataObservable.
            await publisher.StartAsync(key.ExperimentId, key.ExperimentCellId, key.ComposerId, new Subject<LiveDataPublishRecord>()).ConfigureAwait(false);
        }
        else
        {
            Logger.LogError("Cannot add ScriptProgress-Publisher to Registry. Key : {@Key}", key);
        }
    }

    private Task StopPublisherAsync(ExperimentScriptProgress key)
    {
        // A missing key is logged rather than thrown, so deletion goes on for the remaining
        // entries.
        var result = _registry.TryRemove(key, out var publisher);
        if (result)
        {
            publisher.Dispose();
        }
        else
        {
            Logger.LogError("Cannot remove ScriptProgress-Publisher from Registry. Key : {@Key}", key);
        }

        return Task.CompletedTask;
    }

    private async Task HandleAsync(ExecutionDeleted @event)
    {
        // The event's AggregateId is compared with ExperimentId, so every script entry of that
        // execution is selected.
        var toDelete = _reader.Get().Where(item => item.ExperimentId == @event.AggregateId);
        foreach (var scriptProgress in toDelete)
        {
            // The read-model entry is deleted first, then its publisher is removed and its
            // subscribers receive completion.
            await _writer.DeleteAsync(scriptProgress).ConfigureAwait(false);
            await StopPublisherAsync(scriptProgress).ConfigureAwait(false);
        }
    }

    private async Task HandleAsync(ExperimentExecutionCreated @event)
    {
        // Walks cell groups, then cells, then scripts; for example, 2 groups of 3 cells with 2
        // scripts each give 12 entries and 12 publishers.
        foreach (var cellGroup in @event.CellGroups)
        {
            foreach (var cell in cellGroup.Cells)
            {
                foreach (var createdScript in cell.Scripts)
                {
                    // Each script starts at zero percent in the Waiting state, with a new response
                    // id and version zero.
                    var scriptProgress = new ExperimentScriptProgress(Guid.NewGuid(), 0, @event.AggregateId, cell.ExperimentCellId,
                        createdScript.ComposerId, createdScript.ScriptId, ScriptState.Waiting);

                    // Stored before the publisher starts; the publisher begins from its own
                    // Waiting, zero-percent default, which matches the stored entry.
                    await _writer.UpsertAsync(scriptProgress).ConfigureAwait(false);
                    await RegisterAndStartPublisherAsync(scriptProgress).ConfigureAwait(false);
                }
            }
        }
    }

    private async Task HandleAsync(ScriptPercentageChanged @event)
    {
        // Here AggregateId is the cell id, and together with composer and execution id it selects
        // the entry. SingleOrDefault throws if two entries match, and an event with no matching
        // entry is ignored.
        var scriptProgress = _reader.Get().SingleOrDefault(item =>
            item.ExperimentCellId == @event.AggregateId && item.ComposerId == @event.ComposerId && item.ExperimentId == @event.ExperimentExecutionId);

        if (scriptProgress != null)
        {
            scriptProgress.Percentage = @event.Percentage;
            if (_registry.ContainsKey(scriptProgress))
            {
                // The publisher is pushed before the upsert, so a failing upsert leaves
                // subscribers holding a value the read model lacks.
                await _registry[scriptProgress].ExperimentScriptProgressChangedAsync(scriptProgress).ConfigureAwait(false);
            }
            else
            {
                Logger.LogError("Registry does not contain Key. Key : {@Key}", scriptProgress);
            }

            await _writer.UpsertAsync(scriptProgress).ConfigureAwait(false);
        }
    }

    [UsedImplicitly]
    private async Task HandleAsync(StateChangedScriptExecution @event)
    {
        var scriptProgress = _reader.Get()
            .SingleOrDefault(item =>
                item.ExperimentCellId == @event.AggregateId && item.ComposerId == @event.ComposerId && item.ExperimentId == @event.ExperimentExecutionId);

        if (scriptProgress == null)
        {
            return;
        }

        // ToScriptState converts the event's state into the read model's ScriptState.
        scriptProgress.State = @event.State.ToScriptState();

        // Like the percentage handler, a missing publisher is logged and the state is still stored.
        if (_registry.TryGetValue(scriptProgress, out var publisher))
        {
            await publisher.ExperimentScriptProgressChangedAsync(scriptProgress).ConfigureAwait(false);
        }
        else
        {
            Logger.LogError("Registry does not contain Key. Key : {@Key}", scriptProgress);
        }

        await _writer.UpsertAsync(scriptProgress).ConfigureAwait(false);
    }

    /// <summary>
    /// For each stored entry, starts a publisher and pushes the entry at once, which replaces the
    /// Waiting, zero-percent default with the stored state and percentage. Any exception ends the
    /// loop, leaving later entries without publishers, and is only logged.
    /// </summary>
    public override async Task AllReadmodelsLiveAsync()
    {
        try
        {
            var items = _reader.Get();
            foreach (var scriptProgress in items)
            {
                await RegisterAndStartPublisherAsync(scriptProgress).ConfigureAwait(false);
                await _registry[scriptProgress].ExperimentScriptProgressChangedAsync(scriptProgress).ConfigureAwait(false);
            }
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Error in AllReadmodelsLiveAsync ExperimentScriptProgressSaga");
        }
    }

    public bool IsTypeSupported<T>()
    {
        // Only ScriptProgressLiveData is served, the one type ScriptProgressPublisher implements
        // IPublisher for.
        return typeof(T) == typeof(ScriptProgressLiveData);
    }

    public IPublisher<T>? GetPublisher<T>(Guid experimentId, Guid experimentCellId, Guid composerId) where T : ILiveDataPublishable
    {
        // OfType keeps only publishers that implement IPublisher<T>, so any other T yields null.
        // Null also comes back when no ids match, and SingleOrDefault throws if two publishers
        // share all three ids.
        return
            _registry.Values.OfType<IPublisher<T>>()
                .SingleOrDefault(item => item.ExperimentId == experimentId && item.ExperimentCellId == experimentCellId && item.ComposerId == composerId);
    }
}
