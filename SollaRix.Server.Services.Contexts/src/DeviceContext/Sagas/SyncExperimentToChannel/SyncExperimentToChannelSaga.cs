/*
 * Mirrors experiment cell assignment and execution events onto channels by sending commands to the
 * channel-side handlers. The constructor registers position tracking over the experiment
 * definition and execution channel aggregates, then subscribes one handler per event type. Every
 * handler returns without sending a command while RestoreRunning is set. Each command targets the
 * channel through AggregateId, carries the event's correlation id and is sent with
 * IgnoreConcurrency set.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsAssignment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Sagas.SyncExperimentToChannel;

public class SyncExperimentToChannelSaga : SagaBase
{
    private readonly IHandleCommand<SyncCellAssignmentToChannel> _syncCellAssignmentToChannelHandler;

    private readonly IHandleCommand<SyncCellExecutionToChannel> _syncCellExecutionToChannelHandler;

    public SyncExperimentToChannelSaga(ICatchupSubscriptionHandler subscription, ILogger<SyncExperimentToChannelSaga> logger,
                                       IMediator mediator, IHandleCommand<SyncCellAssignmentToChannel> syncCellAssignmentToChannelHandler,
                                       IHandleCommand<SyncCellExecutionToChannel> syncCellExecutionToChannelHandler, IAggregatePositionRepository<SyncExperimentToChannelSaga> position,
                                       SagaSettings settings) : base(subscription, logger, mediator, settings)
    {
        _syncCellAssignmentToChannelHandler = syncCellAssignmentToChannelHandler;
        _syncCellExecutionToChannelHandler = syncCellExecutionToChannelHandler;

        // The projection covers both aggregate types whose events are subscribed below.
        Register(position, new ProjectionSettings(new List<Type>
            {
                typeof(ExperimentDefinitionAggregate),
                typeof(ExperimentExecutionChannelAggregate)
            },
            typeof(SyncExperimentToChannelSaga)));

        subscription.RegisterEventHandler<CellAssigned>(HandleAsync);
        subscription.RegisterEventHandler<CellAssignmentRemoved>(HandleAsync);
        subscription.RegisterEventHandler<StateChangedCellExecution>(HandleAsync);
    }

    #region Assignment

    private async Task HandleAsync(CellAssigned @event)
    {
        // While RestoreRunning is true the event is skipped, so no channel command is sent for it.
        if (RestoreRunning)
        {
            return;
        }

        // The experiment id comes from the event's AggregateId, and the channel is marked not
        // assignable while it holds this cell.
        await _syncCellAssignmentToChannelHandler.HandleAsync(new SyncCellAssignmentToChannel
        {
            AggregateId = @event.ChannelId,
            CorrelationId = @event.CorrelationId,
            IgnoreConcurrency = true,
            ExperimentId = @event.AggregateId,
            CellGroupId = @event.CellGroupId,
            ExperimentCellId = @event.ExperimentCellId,
            AutoAssigned = @event.AutoAssigned,
            IsAssignable = false
        }).ConfigureAwait(false);
    }

    private async Task HandleAsync(CellAssignmentRemoved @event)
    {
        if (RestoreRunning)
        {
            return;
        }

        // Empty ids clear the channel's assignment. IsAssignable is the inverse of
        // WasAutoAssigned, so removing an auto-assigned cell leaves the channel not assignable,
        // while removing a manually assigned one makes it assignable.
        await _syncCellAssignmentToChannelHandler.HandleAsync(new SyncCellAssignmentToChannel
        {
            AggregateId = @event.ChannelId,
            CorrelationId = @event.CorrelationId,
            IgnoreConcurrency = true,
            ExperimentId = Guid.Empty,
            CellGroupId = Guid.Empty,
            ExperimentCellId = Guid.Empty,
            AutoAssigned = false,
            IsAssignable = !@event.WasAutoAssigned
        }).ConfigureAwait(false);
    }

    #endregion

    #region Execution

    private async Task HandleAsync(StateChangedCellExecution @event)
    {
        if (RestoreRunning)
        {
            return;
        }

        // Only the Stopped state is passed on; every other state change is dropped.
        if (@event.SimpleState != ExperimentExecutionSimpleState.Stopped)
        {
            return; // ignore
        }

        // Sending empty ids for group, experiment and cell clears the channel's execution link
        // once the execution has stopped.
        await _syncCellExecutionToChannelHandler.HandleAsync(new SyncCellExecutionToChannel
        {
            AggregateId = @event.ChannelId,
            CorrelationId = @event.CorrelationId,
            IgnoreConcurrency = true,
            CellGroupId = Guid.Empty,
            ExperimentId = Guid.Empty,
            ExperimentCellId = Guid.Empty
        }).ConfigureAwait(false);
    }

    #endregion
}
