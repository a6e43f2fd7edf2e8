/*
 * Mirrors channel-level changes into the experiment execution: percentage and state events from
 * ExperimentExecutionChannelAggregate become ChangeCellPercentage and ChangeCellState commands.
 * Both handlers follow one pattern. They skip while RestoreRunning is set, build the command from
 * the event with ToCommand, then readdress it so the execution is the aggregate and the channel's
 * own id becomes the cell id. Each handler returns the command handler's task directly instead of
 * awaiting it.
 */
using Microsoft.Extensions.Logging;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Commands;
using MediatR;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.SyncSagas;

/// <summary>
///     Synchronizes the experiment execution from changes in the channels
/// </summary>
public class SyncExperimentChannelsToExecution : SagaBase
{
    private readonly IHandleCommand<ChangeCellPercentage> _changePercentageHandler;
    private readonly IHandleCommand<ChangeCellState> _changeCellState;

    public SyncExperimentChannelsToExecution(ILogger<SyncExperimentChannelsToExecution> logger,
                                             IHandleCommand<ChangeCellPercentage> changePercentageHandler,
                                             IHandleCommand<ChangeCellState> changeCellState,
                                             IAggregatePositionRepository<SyncExperimentChannelsToExecution> position,
                                             ICatchupSubscriptionHandler subscription,
                                             SagaSettings settings,
                                             IMediator mediator)
        : base(subscription, logger, mediator, settings)
    {
        _changePercentageHandler = changePercentageHandler;
        _changeCellState = changeCellState;

        Register<SyncExperimentChannelsToExecution>(position, new ProjectionSettings(typeof(ExperimentExecutionChannelAggregate), typeof(SyncExperimentChannelsToExecution)));

        subscription.RegisterEventHandler<CellPercentageChanged>(HandleAsync);
        subscription.RegisterEventHandler<StateChangedCellExecution>(HandleAsync);
    }

    /// <summary>
    /// The event's aggregate is the channel, so its AggregateId fills ExperimentCellId, while
    /// ExperimentExecutionId becomes the command's AggregateId. SimpleState is carried over as the
    /// new state.
    /// </summary>
    private Task HandleAsync(StateChangedCellExecution @event)
    {
        // While RestoreRunning is true, a completed task is returned, so nothing reaches the
        // execution for this event.
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }

        var command = @event.ToCommand<ChangeCellState>(this);
        command.AggregateId = @event.ExperimentExecutionId;
        command.ExperimentCellId = @event.AggregateId;
        command.IgnoreConcurrency = true;
        command.State = @event.SimpleState;

        return _changeCellState.HandleAsync(command);
    }

    private Task HandleAsync(CellPercentageChanged @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }

        // ToCommand builds the command from the event. The assignments after it overwrite the
        // addressing fields, so their values win over anything ToCommand set. Percentage is copied
        // unchanged as the only payload.
        var command = @event.ToCommand<ChangeCellPercentage>(this);
        command.AggregateId = @event.ExperimentExecutionId;
        command.ExperimentCellId = @event.AggregateId;
        command.IgnoreConcurrency = true;
        command.Percentage = @event.Percentage;

        return _changePercentageHandler.HandleAsync(command);
    }
}
