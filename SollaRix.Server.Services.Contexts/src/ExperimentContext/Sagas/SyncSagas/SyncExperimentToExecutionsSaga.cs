/*
 * Turns events from the experiment definition stream into commands for other aggregates. When an
 * experiment starts, it locks each composer its scripts use, creates a cell grid and then creates
 * an execution. When an experiment is deleted, it deletes the execution, and when a cell group is
 * deleted, it deletes the script composers that group lists. An updated custom script is passed on
 * to the execution. Each handler returns at once while RestoreRunning is set, and each awaits
 * every command before sending the next, so a throwing command leaves the later ones unsent.
 */
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentCellGrid.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellGroup;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Commands;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.SyncSagas;

public class SyncExperimentToExecutionsSaga : SagaBase
{
    private readonly IHandleCommand<CreateExperimentExecution> _createHandler;
    private readonly IHandleCommand<CreateExperimentCellGrid> _createCellGridHandler;
    private readonly IHandleCommand<DeleteExecution> _deleteExecutionHandler;
    private readonly IHandleCommand<LockComposer> _lockComposerHandler;
    private readonly IHandleCommand<DeleteComposer> _deleteComposerHandler;
    private readonly IHandleCommand<UpdateCustomScriptExperimentExecution> _updateCustomScriptExperimentExecutionHandler;


    public SyncExperimentToExecutionsSaga(ILogger<SyncExperimentToExecutionsSaga> logger, ICatchupSubscriptionHandler subscription,
        IAggregatePositionRepository<SyncExperimentToExecutionsSaga> position,
        IHandleCommand<CreateExperimentExecution> createHandler,
        IHandleCommand<CreateExperimentCellGrid> createCellGridHandler,
        IHandleCommand<LockComposer> lockComposerHandler,
        IHandleCommand<DeleteExecution> deleteExecutionHandler,
        IHandleCommand<DeleteComposer> deleteComposerHandler,
        IHandleCommand<UpdateCustomScriptExperimentExecution> updateCustomScriptExperimentExecutionHandler,
        IMediator mediator, SagaSettings settings) : base(subscription, logger, mediator, settings)
    {
        _createHandler = createHandler;
        _createCellGridHandler = createCellGridHandler;
        _lockComposerHandler = lockComposerHandler;
        _deleteExecutionHandler = deleteExecutionHandler;
        _deleteComposerHandler = deleteComposerHandler;
        _updateCustomScriptExperimentExecutionHandler = updateCustomScriptExperimentExecutionHandler;

        // Registers the stored position with settings naming ExperimentDefinitionAggregate as the
        // event source. Each RegisterEventHandler call below binds one event type to the
        // HandleAsync overload whose parameter type matches it, picked by C# overload resolution
        // on the method group.
        Register<SyncExperimentToExecutionsSaga>(position, new ProjectionSettings(typeof(ExperimentDefinitionAggregate), typeof(SyncExperimentToExecutionsSaga)));
        subscription.RegisterEventHandler<ExperimentStarted>(HandleAsync);
        subscription.RegisterEventHandler<ExperimentDeleted>(HandleAsync);
        subscription.RegisterEventHandler<CellGroupDeleted>(HandleAsync);
        subscription.RegisterEventHandler<CustomScriptUpdated>(HandleAsync);
    }


    /// <summary>
    /// Sends one DeleteComposer per id in ScriptComposerToDeleteGuidList, one at a time. An empty
    /// list sends nothing, and a command that throws leaves the ids after it unsent.
    /// </summary>
    private async Task HandleAsync(CellGroupDeleted @event)
    {
        if (RestoreRunning) return;

        foreach (var guid in @event.ScriptComposerToDeleteGuidList)
        {
            await _deleteComposerHandler.HandleAsync(new DeleteComposer()
            {
                AggregateId = guid, CorrelationId = @event.CorrelationId, IgnoreConcurrency = true
            }).ConfigureAwait(false);
        }
    }

    private Task HandleAsync(CustomScriptUpdated @event)
    {
        if (RestoreRunning) return Task.CompletedTask;

        // Returns the handler's task without awaiting it here, so the caller sees its completion
        // or failure. The execution is addressed by the event's AggregateId, and the cell group,
        // composer, hash and body are copied unchanged.
        return _updateCustomScriptExperimentExecutionHandler.HandleAsync(new UpdateCustomScriptExperimentExecution()
        {
            AggregateId = @event.AggregateId, CorrelationId = @event.CorrelationId, IgnoreConcurrency = true,
            CellGroupId = @event.CellGroupId, ComposerId = @event.ComposerId, CustomScriptHash = @event.CustomScriptHash,
            CustomScriptBody = @event.CustomScriptBody
        });
    }

    private async Task HandleAsync(ExperimentDeleted @event)
    {
        if (RestoreRunning) return;

        // The execution is addressed by the deleted experiment's AggregateId, the same id the
        // start handler gives CreateExperimentExecution.
        await _deleteExecutionHandler.HandleAsync(new DeleteExecution()
        {
            AggregateId = @event.AggregateId, CorrelationId = @event.CorrelationId, IgnoreConcurrency = true
        }).ConfigureAwait(false);
    }

    private async Task HandleAsync(ExperimentStarted @event)
    {
        if (RestoreRunning) return;

        // Flattens groups, cells and scripts into composer ids and drops repeats, so a composer
        // shared by several scripts is locked once. For example, scripts using composers A, A and
        // B across two cells give two LockComposer commands.
        var composerList = @event.CellGroups.SelectMany(item => item.Cells).SelectMany(item => item.Scripts).Select(item => item.ComposerId).Distinct();
        foreach (var composerId in composerList)
        {
            // ToCommand builds the command from the event, and then the id, correlation id and
            // concurrency flag are overwritten for this composer.
            var lockComposerCommand = @event.ToCommand<LockComposer>(this);
            lockComposerCommand.AggregateId = composerId;
            lockComposerCommand.CorrelationId = @event.CorrelationId;
            lockComposerCommand.IgnoreConcurrency = true;
            await _lockComposerHandler.HandleAsync(lockComposerCommand).ConfigureAwait(false);
        }

        // The cell grid takes the experiment's AggregateId and VersionNumber 0, and it is sent
        // only after every composer lock has completed.
        var createCellGridCommand = @event.ToCommand<CreateExperimentCellGrid>(this);
        createCellGridCommand.AggregateId = @event.AggregateId;
        createCellGridCommand.CorrelationId = @event.CorrelationId;
        createCellGridCommand.VersionNumber = 0;
        await _createCellGridHandler.HandleAsync(createCellGridCommand).ConfigureAwait(false);


        // Execution creation comes last, after the lock and cell grid commands, and it shares the
        // experiment's AggregateId. HardwareDataReductionEnabled is set to true whatever the event
        // holds.
        var command = @event.ToCommand<CreateExperimentExecution>(this);
        command.AggregateId = @event.AggregateId;
        command.ExperimentName = @event.ExperimentName;
        command.ExperimentRefId = @event.ExperimentRefId;
        command.ExperimentCreated = @event.ExperimentCreated;
        command.VersionNumber = 0;
        command.HardwareDataReductionEnabled = true;
        // Copies the group, cell and script hierarchy into the command, mapping each definition
        // ScriptTypeEnum value to the execution enum value of the same name. Any other value
        // throws ArgumentOutOfRangeException while ToList runs, which is before the execution
        // command is sent but after the composer locks and cell grid have already been issued.
        command.CellGroups = @event.CellGroups.Select(group => new CreateCellGroup
        {
            CellGroupId = group.CellGroupId,
            CellGroupName = group.CellGroupName,
            Cells = group.Cells.Select(cell => new CreateCell
            {
                ExperimentCellId = cell.ExperimentCellId,
                CellTag = cell.CellTag,
                DeviceId = cell.DeviceId,
                ChannelId = cell.ChannelId,
                DeviceName = cell.DeviceName,
                ChannelName = cell.ChannelName,
                Electrode1Weight = cell.Electrode1Weight,
                Electrode2Weight = cell.Electrode2Weight,
                Scripts = cell.Scripts.Select(script => new CreateScript
                {
                    ComposerId = script.ComposerId,
                    ComposerName = script.ComposerName,
                    PositionInList = script.PositionInList,
                    ScriptId = script.ScriptId,
                    ScriptType = script.ScriptType switch
                    {
                        Aggregates.ExperimentDefinitions.ScriptTypeEnum.Composer => Aggregates.ExperimentExecutions.ScriptTypeEnum.Composer,
                        Aggregates.ExperimentDefinitions.ScriptTypeEnum.CustomScript => Aggregates.ExperimentExecutions.ScriptTypeEnum.CustomScript,
                        _ => throw new ArgumentOutOfRangeException()
                    }
                }).ToList()
            }).ToList()
        }).ToList();

        await _createHandler.HandleAsync(command).ConfigureAwait(false);
    }
}
