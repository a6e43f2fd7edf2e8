/*
 * Runs a custom script update in two steps. First, the command handler stores the pending update
 * under its correlation id and asks the script aggregate to change its script. Then, once a
 * ChangeCustomScriptFinished event with that correlation id arrives, the stored update is sent to
 * the experiment as an internal command and deleted. The stored entity is the only state linking
 * the two steps, so the correlation id must reach the finished event unchanged.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ChangeCustomScripts;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UpdateCustomScripts;

public class UpdateCustomScriptSaga : SagaBase, 
    IHandleCommand<UpdateCustomScriptCommand>
{
    private readonly ILogger<UpdateCustomScriptSaga> _logger;
    /// <summary>
    /// Admits one command at a time, so one command's upsert and change request both finish before
    /// the next command starts.
    /// </summary>
    private readonly SemaphoreSlim _commandHandler = new(1,1);

    private readonly IHandleCommand<ChangeCustomScriptCommand> _changeCustomScriptHandler;
    private readonly IHandleCommand<UpdateCustomScriptInternal> _updateCustomScriptInternalHandler;
    private readonly IReadModelReader<UpdateCustomScriptSagaEntity> _entityReader;
    private readonly IReadModelWriter<UpdateCustomScriptSagaEntity> _entityWriter;

    public UpdateCustomScriptSaga(
        ICatchupSubscriptionHandler subscription, 
        ILogger<UpdateCustomScriptSaga> logger, 
        IAggregatePositionRepository<UpdateCustomScriptSaga> position,
        IHandleCommand<ChangeCustomScriptCommand> changeCustomScriptHandler,
        IHandleCommand<UpdateCustomScriptInternal> updateCustomScriptInternalHandler,
        IReadModelReader<UpdateCustomScriptSagaEntity> entityReader,
        IReadModelWriter<UpdateCustomScriptSagaEntity> entityWriter,
        IMediator mediator,
        SagaSettings settings
    )
        : base(subscription, logger, mediator, settings) {
        _logger = logger;
        _changeCustomScriptHandler = changeCustomScriptHandler;
        _updateCustomScriptInternalHandler = updateCustomScriptInternalHandler;
        _entityReader = entityReader;
        _entityWriter = entityWriter;
        
        // Registers the saga's catch-up position for events of the script aggregate; along with
        // the handler registered below, this is how ChangeCustomScriptFinished reaches this class.
        Register<UpdateCustomScriptSaga>(
            position,
            new ProjectionSettings(
                typeof(ScriptAggregate),
                typeof(UpdateCustomScriptSaga)
            )
        );

        subscription.RegisterEventHandler<ChangeCustomScriptFinished>(HandleAsync);
    }
    public async Task<CommandResult> HandleAsync(UpdateCustomScriptCommand command) {
        try {
            await _commandHandler.WaitAsync().ConfigureAwait(false);

            _logger.LogTrace("Executing {@Command}", command);

            // Any entry with Error severity ends the command before anything is stored; warnings
            // alone do not block it.
            if (command.ValidationResult.Any(item => item.Severity == ValidationErrorEnumeration.Error)) {
                return command.ToUnsuccessfulCommandResult(_logger);
            }

            // The pending update is written before the change is requested, so the entity can
            // already be found when the finished event is handled; the new entity gets version 0.
            await _entityWriter.UpsertAsync(new UpdateCustomScriptSagaEntity(command.CorrelationId, 0, command.ExperimentId, command.CellGroupId, command.ComposerId, command.CustomScriptBody, command.CustomScriptHash)).ConfigureAwait(false);
            
            var result = await _changeCustomScriptHandler.HandleAsync(new ChangeCustomScriptCommand {
                AggregateId  = command.ScriptId,
                VersionNumber = command.ScriptVersionNumber,
                CorrelationId = command.CorrelationId,
                CustomScriptHash = command.CustomScriptHash,
                CustomScriptBody = command.CustomScriptBody,
                ComposerId = command.ComposerId,
                ExperimentId = command.ExperimentId,
                CellGroupId = command.CellGroupId
                
            }).ConfigureAwait(false);
            
            // A failed change returns the script handler's own result; on success, the result
            // names the experiment (AggregateId), not the script.
            if(result.IsSuccessful == false) return result;
            
            return new CommandResult {
                AggregateId = command.AggregateId,
                IsSuccessful = true
            };

        }
        finally {
            _commandHandler.Release();
        }
    }
    private async Task HandleAsync(ChangeCustomScriptFinished @event)
    {
        // While RestoreRunning is set, the event is ignored: no internal command is sent and no
        // entity is deleted.
        if (RestoreRunning) return;
        
        // Events with no matching entity are skipped; SingleOrDefault throws if two stored
        // entities share the correlation id.
        var entity = _entityReader.Get().SingleOrDefault(item => item.ResponseId == @event.CorrelationId);

        if (entity == null) return;

        // Targets the experiment with the original correlation id; no VersionNumber is given and
        // IgnoreConcurrency is true.
        await _updateCustomScriptInternalHandler.HandleAsync(new UpdateCustomScriptInternal {
            AggregateId = entity.ExperimentId,
            CorrelationId = entity.ResponseId,
            IgnoreConcurrency = true,
            CellGroupId = entity.CellGroupId,
            ComposerId = entity.ComposerId,
            CustomScriptHash = entity.CustomScriptHash,
            CustomScriptBody = entity.CustomScriptBody
        }).ConfigureAwait(false);


        // Deletion comes last, so the entity stays stored if the internal command throws.
        await _entityWriter.DeleteAsync(entity).ConfigureAwait(false);



    }
}
