/*
 * Reacts to a deleted composer by disabling write protection on its script, deleting its graph
 * column together with its graph, and deleting the script. Each command is awaited before the
 * next, so a failure leaves the later steps unsent. Events arriving while RestoreRunning is set
 * are skipped.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DeleteGraphColumnWithGraphs;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.SyncSagas;

public class SyncScriptComposerToScriptSaga : SagaBase
{
    private readonly IHandleCommand<DeleteScript> _deleteScriptHandler;
    private readonly IHandleCommand<DisableWriteProtection> _disableWriteProtectionHandler;
    private readonly IHandleCommand<DeleteGraphColumnWithGraph> _deleteGraphColumnWithGraphHandler;

    public SyncScriptComposerToScriptSaga(ICatchupSubscriptionHandler subscription, IMediator mediator, SagaSettings settings,
        IHandleCommand<DeleteScript> deleteScriptHandler,
        IHandleCommand<DisableWriteProtection> disableWriteProtectionHandler,
        IAggregatePositionRepository<SyncScriptComposerToScriptSaga> position,
        IHandleCommand<DeleteGraphColumnWithGraph> deleteGraphColumnWithGraphHandler,
        ILogger<SyncScriptComposerToScriptSaga> logger) : base(subscription, logger, mediator, settings)
    {
        _deleteScriptHandler = deleteScriptHandler;
        _disableWriteProtectionHandler = disableWriteProtectionHandler;
        _deleteGraphColumnWithGraphHandler = deleteGraphColumnWithGraphHandler;

        // Subscribes to events of ComposerAggregate using the stored position; ComposerDeleted is
        // the only event type it handles.
        Register<SyncScriptComposerToScriptSaga>(position, new ProjectionSettings(typeof(ComposerAggregate), typeof(SyncScriptComposerToScriptSaga)));
        subscription.RegisterEventHandler<ComposerDeleted>(HandleAsync);
    }


    /// <summary>
    /// Like the other sagas, this sends no commands for events replayed during a restore.
    /// </summary>
    private async Task HandleAsync(ComposerDeleted @event)
    {
        if (RestoreRunning)
            return;

        // Write protection is lifted on the script first, before DeleteScript targets the same
        // ScriptId at the end.
        await _disableWriteProtectionHandler.HandleAsync(new DisableWriteProtection()
        {
            AggregateId = @event.ScriptId, IgnoreConcurrency = true
        }).ConfigureAwait(false);
        // The graph column is addressed by the event's own GraphColumnId, not the script id, and
        // is removed between the two script commands.
        await _deleteGraphColumnWithGraphHandler.HandleAsync(new DeleteGraphColumnWithGraph()
        {
            AggregateId = @event.GraphColumnId, IgnoreConcurrency = true
        }).ConfigureAwait(false);
        // Deleting the script comes last, so it is only reached if both earlier commands completed
        // without throwing.
        await _deleteScriptHandler.HandleAsync(new DeleteScript()
        {
            AggregateId = @event.ScriptId, IgnoreConcurrency = true
        }).ConfigureAwait(false);
    }
}
