/*
 * Fans experiment execution events out to the per-cell channel aggregates. Creation starts one
 * channel per cell, aborts stop channels, deletion removes them, and a custom script update is
 * pushed to every listed cell. The constructor stores one command handler per action, registers
 * the saga's position against ExperimentExecutionAggregate, and binds five HandleAsync overloads
 * to their events. Every handler returns without sending anything while RestoreRunning is set.
 * Looping handlers await each command before the next, so commands go out one at a time in the
 * event's order; an exception from one command ends the loop and leaves the rest unsent.
 */
using Microsoft.Extensions.Logging;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Events;
using MediatR;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.SyncSagas;

/// <summary>
///     Synchronizes the channel executions to the experiment execution
/// </summary>
public class SyncExperimentExecutionToChannels : SagaBase
{
    /// <summary>
    /// Both abort handlers send through this single StopChannelExecutionUserRequest handler.
    /// </summary>
    private readonly IHandleCommand<StopChannelExecutionUserRequest> _abortChannelExecution;
    private readonly IHandleCommand<StartExperimentExecutionChannel> _createChannelHandler;
    private readonly IHandleCommand<DeleteExperimentExecutionChannel> _deleteChannelHandler;
    private readonly IHandleCommand<UpdateCustomScriptExperimentExecutionChannel> _updateCustomScriptExperimentExecutionChannelHandler;

    public SyncExperimentExecutionToChannels(ILogger<SyncExperimentExecutionToChannels> logger,
                                             IHandleCommand<StopChannelExecutionUserRequest> abortChannelExecution,
                                             IHandleCommand<StartExperimentExecutionChannel> createChannelHandler,
                                             IHandleCommand<DeleteExperimentExecutionChannel> deleteChannelHandler,
                                             IHandleCommand<UpdateCustomScriptExperimentExecutionChannel> updateCustomScriptExperimentExecutionChannelHandler,
                                             IAggregatePositionRepository<SyncExperimentExecutionToChannels> position,
                                             ICatchupSubscriptionHandler subscription,
                                             SagaSettings settings,
                                             IMediator mediator)
        : base(subscription, logger, mediator, settings)
    {
        _abortChannelExecution = abortChannelExecution;
        _createChannelHandler = createChannelHandler;
        _deleteChannelHandler = deleteChannelHandler;
        _updateCustomScriptExperimentExecutionChannelHandler = updateCustomScriptExperimentExecutionChannelHandler;

        Register<SyncExperimentExecutionToChannels>(position, new ProjectionSettings(typeof(ExperimentExecutionAggregate), typeof(SyncExperimentExecutionToChannels)));

        // Each event type is bound to the overload whose parameter matches it; all five share the
        // name HandleAsync and differ only by event type.
        subscription.RegisterEventHandler<ExperimentExecutionCreated>(HandleAsync);
        subscription.RegisterEventHandler<AllExecutionAborted>(HandleAsync);
        subscription.RegisterEventHandler<CellExecutionAborted>(HandleAsync);
        subscription.RegisterEventHandler<ExecutionDeleted>(HandleAsync);
        subscription.RegisterEventHandler<CustomScriptUpdatedExperimentExecution>(HandleAsync);
    }

    /// <summary>
    /// Deletion is driven entirely by the channel ids listed on the event; no lookup of channels
    /// happens here.
    /// </summary>
    private async Task HandleAsync(ExecutionDeleted @event)
    {
        if (RestoreRunning)
        {
            return;
        }

        // One delete command is sent per id in ExperimentExecutionChannelIds, each carrying the
        // event's CorrelationId. An empty list sends nothing.
        foreach (var channelId in @event.ExperimentExecutionChannelIds)
        {
            await _deleteChannelHandler.HandleAsync(new DeleteExperimentExecutionChannel
                                                    {
                                                        AggregateId = channelId,
                                                        CorrelationId = @event.CorrelationId,
                                                        IgnoreConcurrency = true
                                                    })
                                       .ConfigureAwait(false);
        }
    }

    /// <summary>
    /// The script body and hash are sent in full once per cell, so every command repeats the same
    /// payload.
    /// </summary>
    private async Task HandleAsync(CustomScriptUpdatedExperimentExecution @event)
    {
        if (RestoreRunning)
        {
            return;
        }

        // Each cell gets its own command, addressed by its ExperimentCellId. Composer, experiment,
        // cell group, script hash and script body come from the event and are identical for all
        // cells.
        foreach (var cell in @event.Cells)
        {
            await _updateCustomScriptExperimentExecutionChannelHandler.HandleAsync(new UpdateCustomScriptExperimentExecutionChannel
                                                                                   {
                                                                                       AggregateId = cell.ExperimentCellId,
                                                                                       ChannelId = cell.ChannelId,
                                                                                       DeviceId = cell.DeviceId,
                                                                                       IgnoreConcurrency = true,
                                                                                       CorrelationId = @event.CorrelationId,
                                                                                       ComposerId = @event.ComposerId,
                                                                                       ExperimentId = @event.ExperimentId,
                                                                                       CellGroupId = @event.CellGroupId,
                                                                                       CustomScriptHash = @event.CustomScriptHash,
                                                                                       CustomScriptBody = @event.CustomScriptBody
                                                                                   })
                                      .ConfigureAwait(false);
        }
    }

    private async Task HandleAsync(AllExecutionAborted @event)
    {
        if (RestoreRunning)
        {
            return;
        }

        // A fresh command is built from the event for each id in CellsToAbort, so no command
        // instance is shared across iterations. Each id becomes the channel aggregate id, and
        // IsValidated is set to true on every one.
        foreach (var channelId in @event.CellsToAbort)
        {
            var command = @event.ToCommand<StopChannelExecutionUserRequest>(this);
            command.AggregateId = channelId;
            command.CorrelationId = @event.CorrelationId;
            command.IsValidated = true;
            command.IgnoreConcurrency = true;
            await _abortChannelExecution.HandleAsync(command)
                                        .ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Stops a single channel. The cell's ExperimentCellId serves as the channel aggregate id,
    /// matching how channels are addressed when they are created.
    /// </summary>
    private Task HandleAsync(CellExecutionAborted @event)
    {
        if (RestoreRunning)
        {
            return Task.CompletedTask;
        }

        var command = @event.ToCommand<StopChannelExecutionUserRequest>(this);
        command.AggregateId = @event.ExperimentCellId;
        command.CorrelationId = @event.CorrelationId;
        command.IsValidated = true;
        command.IgnoreConcurrency = true;

        return _abortChannelExecution.HandleAsync(command);
    }

    private async Task HandleAsync(ExperimentExecutionCreated @event)
    {
        if (RestoreRunning)
        {
            return;
        }

        // Walks every cell of every group. For example, two groups of three cells give six
        // StartExperimentExecutionChannel commands, sent in group order and then cell order.
        foreach (var group in @event.CellGroups)
        {
            foreach (var cell in group.Cells)
            {
                // IgnoreConcurrency is set on every command this saga sends, here and in every
                // other handler.
                var command = @event.ToCommand<StartExperimentExecutionChannel>(this);
                command.IgnoreConcurrency = true;
                // The channel aggregate takes the cell's id, which is the same id the
                // channel-to-execution saga reads back as ExperimentCellId. The execution's own id
                // goes into ExperimentExecutionId.
                command.AggregateId = cell.ExperimentCellId;
                command.ExperimentExecutionId = @event.AggregateId;
                command.ExperimentName = @event.ExperimentName;
                // Execution-wide values come from the event, per-cell values from cell, and the
                // group id and name from group.
                command.HardwareDataReductionEnabled = @event.HardwareDataReductionEnabled;
                command.CellTag = cell.CellTag;
                command.ChannelId = cell.ChannelId;
                command.DeviceId = cell.DeviceId;
                command.ChannelName = cell.ChannelName;
                command.DeviceName = cell.DeviceName;
                command.Electrode1Weight = cell.Electrode1Weight;
                command.Electrode2Weight = cell.Electrode2Weight;
                command.CellGroupId = group.CellGroupId;
                command.CellGroupName = group.CellGroupName;
                // Each script is copied field by field into a CreateScript. ToList builds a new
                // list before the command is sent, and a cell without scripts yields an empty
                // list.
                command.Scripts = cell.Scripts.Select(script => new CreateScript
                                                                {
                                                                    ComposerId = script.ComposerId,
                                                                    ComposerName = script.ComposerName,
                                                                    ScriptId = script.ScriptId,
                                                                    PositionInList = script.PositionInList,
                                                                    IsComplete = script.IsComplete
                                                                })
                                      .ToList();

                await _createChannelHandler.HandleAsync(command)
                                           .ConfigureAwait(false);
            }
        }
    }
}
