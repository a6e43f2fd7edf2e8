/*
 * Aborts the running script execution on a channel when a CellRemoved event arrives for that
 * channel. The constructor registers the saga's position store with settings naming
 * ChannelAggregate and this saga, then subscribes HandleAsync to CellRemoved events. For each
 * event, the handler asks the execution cache for an execution on the event's device and channel
 * that is in the ScriptRunning state. If one is found, it sends an
 * AbortChannelExecutionCellRemoval command through the injected handler and awaits it.
 */
using System.Threading.Tasks;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using MediatR;
using Microsoft.Extensions.Logging;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentExecutions;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.CellRemovedFromExperiment;

public class CellRemovedFromExperimentSaga :
    SagaBase
{
    private readonly IExperimentExecutionCache _experimentCache;
    private readonly IHandleCommand<AbortChannelExecutionCellRemoval> _abortChannelCommandHandler;

    public CellRemovedFromExperimentSaga(ICatchupSubscriptionHandler subscription,
        ILogger<CellRemovedFromExperimentSaga> logger,
        IAggregatePositionRepository<CellRemovedFromExperimentSaga> position,
        IExperimentExecutionCache experimentCache,
        IHandleCommand<AbortChannelExecutionCellRemoval> abortChannelCommandHandler, IMediator mediator,
        SagaSettings settings)
        : base(subscription, logger, mediator, settings)
    {
        _experimentCache = experimentCache;
        _abortChannelCommandHandler = abortChannelCommandHandler;

        // The position repository is registered with projection settings that name
        // ChannelAggregate as the source and this saga as the consumer.
        Register(position,
            new ProjectionSettings(typeof(ChannelAggregate), typeof(CellRemovedFromExperimentSaga)));

        subscription.RegisterEventHandler<CellRemoved>(HandleAsync);
    }

    private async Task HandleAsync(CellRemoved @event)
    {
        // While RestoreRunning is set, the event is dropped before any cache lookup, so no abort
        // command is sent.
        if (RestoreRunning)
            return;

        // Only an execution in ScriptRunning on this device and channel is aborted; any
        // other state is left alone.
        var execution = _experimentCache.Get(@event.DeviceId, @event.AggregateId, CellExecutionStateEnum.ScriptRunning);

        // If no execution on this channel is in ScriptRunning, nothing is aborted.
        if (execution == null)
            return;

        // The command is addressed to the execution aggregate through its ResponseId, with the
        // event's channel as ChannelId, and it keeps the event's CorrelationId. IgnoreConcurrency
        // is set to true.
        await _abortChannelCommandHandler.HandleAsync(new AbortChannelExecutionCellRemoval
        {
            DeviceId = @event.DeviceId,
            ChannelId = @event.AggregateId,
            AggregateId = execution.ResponseId,
            CorrelationId = @event.CorrelationId,
            IgnoreConcurrency = true
        }).ConfigureAwait(false);
    }
}
