/*
 * Duplicates a script as a saga that moves forward one event at a time. The command handler checks
 * the request, stores a saga entity keyed by the command's correlation id, and asks for the source
 * script's graph column to be duplicated. Each completion event then starts the next step:
 * DuplicateGraphColumnFinished copies the script aggregate and captures its body,
 * ScriptCopyAsyncFinished re-applies that body, ScriptBodyChanged enables write protection, and
 * WriteProtectionEnabled finishes the duplication and deletes the entity. The other handlers keep
 * a read model that maps each script to its graph column, which the command handler uses to find
 * the source column.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateGraphColumns;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateScripts;

public class DuplicateScriptSaga : SagaBase, IHandleCommand<DuplicateScript>
{
    private readonly ILogger<DuplicateScriptSaga> _logger;
    private readonly IReadModelReader<DuplicateScriptSagaEntity> _entityReader;
    private readonly IReadModelWriter<DuplicateScriptSagaEntity> _entityWriter;
    private readonly IReadModelReader<DuplicateScriptSagaScript> _scriptReader;
    private readonly IReadModelWriter<DuplicateScriptSagaScript> _scriptWriter;
    private readonly IHandleCommand<ChangeScriptBody> _changeScriptBodyHandler;
    private readonly IHandleCommand<DuplicateGraphColumn> _duplicateGraphColumns;
    private readonly IHandleCommand<ScriptCopyAsyncFinish> _copyAsyncFinishHandler;
    private readonly IHandleCommand<EnableWriteProtection> _enableWriteProtectionHandler;
    private readonly IHandleCommand<DuplicateScriptFinish> _duplicateFinishHandler;
    private readonly IAggregateRepository _repository;
    /// <summary>
    /// Created with a count of one, so only one DuplicateScript command runs at a time in this
    /// instance.
    /// </summary>
    private readonly SemaphoreSlim _commandHandler;

    public DuplicateScriptSaga(
        ICatchupSubscriptionHandler subscription,
        ILogger<DuplicateScriptSaga> logger,
        IMediator mediator,
        IReadModelReader<DuplicateScriptSagaEntity> entityReader,
        IReadModelWriter<DuplicateScriptSagaEntity> entityWriter,
        IReadModelReader<DuplicateScriptSagaScript> scriptReader,
        IReadModelWriter<DuplicateScriptSagaScript> scriptWriter,
        IHandleCommand<ChangeScriptBody> changeScriptBodyHandler,
        IHandleCommand<DuplicateGraphColumn> duplicateGraphColumns,
        IHandleCommand<ScriptCopyAsyncFinish> copyAsyncFinishHandler,
        IHandleCommand<EnableWriteProtection> enableWriteProtectionHandler,
        IHandleCommand<DuplicateScriptFinish> duplicateFinishHandler,
        IAggregateRepository repository,
        IAggregatePositionRepository<DuplicateScriptSaga> position,
        SagaSettings settings
    ) : base(subscription, logger, mediator, settings)
    {
        _commandHandler = new SemaphoreSlim(1, 1);
        _logger = logger;
        _entityReader = entityReader;
        _entityWriter = entityWriter;
        _scriptReader = scriptReader;
        _scriptWriter = scriptWriter;
        _changeScriptBodyHandler = changeScriptBodyHandler;
        _duplicateGraphColumns = duplicateGraphColumns;
        _copyAsyncFinishHandler = copyAsyncFinishHandler;
        _enableWriteProtectionHandler = enableWriteProtectionHandler;
        _duplicateFinishHandler = duplicateFinishHandler;
        _repository = repository;
        // Passes the position store and the two aggregate types, GraphColumnAggregate and
        // ScriptAggregate, to the base registration.
        Register(position, new ProjectionSettings(new List<Type>
        {
            typeof(GraphColumnAggregate),
            typeof(ScriptAggregate)
        }, GetType()));

        // The first four handlers move the duplication forward, and the last four keep the
        // script-to-graph-column read model current.
        subscription.RegisterEventHandler<DuplicateGraphColumnFinished>(HandleAsync);
        subscription.RegisterEventHandler<ScriptCopyAsyncFinished>(HandleAsync);
        subscription.RegisterEventHandler<ScriptBodyChanged>(HandleAsync);
        subscription.RegisterEventHandler<WriteProtectionEnabled>(HandleAsync);
        subscription.RegisterEventHandler<ScriptCreated>(HandleAsync);
        subscription.RegisterEventHandler<ScriptDeleted>(HandleAsync);
        subscription.RegisterEventHandler<GraphColumnAdded>(HandleAsync);
        subscription.RegisterEventHandler<GraphColumnRemoved>(HandleAsync);
    }

    public async Task<CommandResult> HandleAsync(DuplicateScript command)
    {
        try
        {
            // The finally block releases the semaphore on every return path, including early
            // failures.
            await this._commandHandler.WaitAsync().ConfigureAwait(false);
            _logger.LogTrace("Executing {@Command}", command);
            _logger.LogInformation(
                "Duplicating Script {SourceId} to {DestinationId} on Composer {ComposerId}", command.AggregateId,
                command.DuplicateScriptId, command.ComposerId);

            // Any error-severity validation result fails the command before any saga state is
            // written.
            if (command.ValidationResult.Any(item => item.Severity == ValidationErrorEnumeration.Error))
            {
                return command.ToUnsuccessfulCommandResult(_logger);
            }

            // The source is looked up in the projection by aggregate id, so its graph column must
            // already have been recorded by the GraphColumnAdded handler.
            var sourceScript = _scriptReader.Get().SingleOrDefault(item => item.ResponseId == command.AggregateId);

            if (sourceScript == null)
            {
                command.ValidationResult = command.ValidationResult.Append(new ValidationResult
                {
                    ErrorCode = "DuplicateScriptSaga_1",
                    Severity = ValidationErrorEnumeration.Error,
                    PropertyName = "SourceScript",
                    ErrorMessage = "Source Script not found."
                });

                return command.ToUnsuccessfulCommandResult(_logger);
            }

            // An empty id is replaced by a new one, so the same id is both requested from the
            // column duplication and later written into the copied GraphColumnAdded event.
            var duplicateGraphColumnId = command.DuplicateGraphColumnId == Guid.Empty
                ? Guid.NewGuid()
                : command.DuplicateGraphColumnId;

            // ResponseId is the correlation id, and every step handler finds this entity through
            // the CorrelationId of its event; body and hash stay null until the copy step fills
            // them in.
            var entity = new DuplicateScriptSagaEntity(
                responseId: command.CorrelationId,
                versionNumber: 0,
                sourceScriptId: command.AggregateId,
                duplicateScriptId: command.DuplicateScriptId,
                duplicateScriptType: command.DuplicateScriptType,
                duplicateGraphColumnId: duplicateGraphColumnId,
                scriptBody: null,
                scriptHash: null,
                composerId: command.ComposerId
            );

            await _entityWriter.UpsertAsync(entity).ConfigureAwait(false);

            // The same correlation id goes with the column duplication, so its
            // DuplicateGraphColumnFinished event leads back to this entity.
            var graphColumnCommand = new DuplicateGraphColumn
            {
                AggregateId = sourceScript.GraphColumnId,
                CorrelationId = command.CorrelationId,
                IgnoreConcurrency = true,
                IsValidated = true,
                DuplicateGraphColumnId = duplicateGraphColumnId
            };

            var graphColumnResult = await _duplicateGraphColumns.HandleAsync(graphColumnCommand).ConfigureAwait(false);

            // A failed column duplication is returned unchanged, and the stored entity is left in
            // place.
            if (!graphColumnResult.IsSuccessful)
            {
                return graphColumnResult;
            }

            // Success is reported as soon as the column step has been requested; the remaining
            // steps run later through events.
            return new CommandResult
            {
                AggregateId = command.DuplicateScriptId,
                IsSuccessful = true
            };
        }
        finally
        {
            _commandHandler.Release();
        }
    }

    private async Task HandleAsync(DuplicateGraphColumnFinished @event)
    {
        // Skips all work while RestoreRunning is set; each step handler below does the same.
        if (RestoreRunning) return;

        var entity = _entityReader
            .Get().SingleOrDefault(item => item.ResponseId == @event.CorrelationId);

        // Events whose correlation id has no saga entity belong to other operations and are
        // ignored.
        if (entity == null)
        {
            return;
        }

        // These defaults stay in place if the converter never sees a ScriptBodyChanged event.
        var scriptBody = Array.Empty<ushort>();
        var scriptHash = string.Empty;

        // Maps event types to functions that CopyAsync receives; each entry either returns the
        // event with a field changed or returns a NullEvent in its place.
        Dictionary<Type, Func<IAggregateEvent, IAggregateEvent>>? converter = new()
        {
            {
                typeof(IAggregateEvent), aggregateEvent =>
                {
                    // Stamps the saga's correlation id onto the event.
                    aggregateEvent.CorrelationId = entity.ResponseId;
                    return aggregateEvent;
                }
            },
            {
                typeof(IsDefaultScriptForComposer),
                _ => new NullEvent()
            },
            {
                typeof(ScriptCreated), converterEvent =>
                {
                    var commandEvent = (ScriptCreated)converterEvent;
                    // Gives the copy the script type that was requested, not the source's type.
                    commandEvent.ScriptType = entity.DuplicateScriptType;
                    return commandEvent;
                }
            },
            {
                typeof(ScriptBodyChanged), converterEvent =>
                {
                    var commandEvent = (ScriptBodyChanged)converterEvent;
                    // Stores the body and hash in the locals and returns a NullEvent in place of
                    // the event; if several body changes pass through, the last one converted
                    // wins.
                    scriptBody = commandEvent.Body!;
                    scriptHash = commandEvent.Hash!;
                    return new NullEvent();
                }
            },
            {
                typeof(WriteProtectionDisabled),
                _ => new NullEvent()
            },
            {
                typeof(WriteProtectionEnabled),
                _ => new NullEvent()
            },
            {
                typeof(DuplicateScriptFinished),
                _ => new NullEvent()
            },
            {
                typeof(ScriptCopyAsyncFinished),
                _ => new NullEvent()
            },
            {
                typeof(GraphColumnAdded), converterEvent =>
                {
                    var commandEvent = (GraphColumnAdded)converterEvent;
                    // Points the copied column link at the duplicated graph column instead of the
                    // source's column.
                    commandEvent.GraphColumnId = entity.DuplicateGraphColumnId;
                    return commandEvent;
                }
            }
        };

        var result = await _repository
            .CopyAsync<ScriptAggregate>(
                entity.SourceScriptId,
                entity.DuplicateScriptId,
                converter
            )
            .ConfigureAwait(false);

        if (!result.IsSuccessful)
        {
            // A failed copy throws, the entity is kept, and no further step is started.
            throw result.ToCopyAsyncException("ScriptAggregate", entity.SourceScriptId, entity.DuplicateScriptId);
        }

        // The captured body is kept on the entity so the ScriptCopyAsyncFinished handler can apply
        // it through a normal ChangeScriptBody command.
        entity.ScriptBody = scriptBody;
        entity.ScriptHash = scriptHash;

        await _entityWriter.UpsertAsync(entity).ConfigureAwait(false);

        var finishCommand = new ScriptCopyAsyncFinish
        {
            AggregateId = entity.DuplicateScriptId,
            CorrelationId = entity.ResponseId,
            IgnoreConcurrency = true
        };

        // The result is not checked; the chain continues only when ScriptCopyAsyncFinished
        // arrives.
        await _copyAsyncFinishHandler.HandleAsync(finishCommand).ConfigureAwait(false);
    }

    private async Task HandleAsync(ScriptCopyAsyncFinished @event)
    {
        if (RestoreRunning) return;

        var entity = _entityReader
            .Get().SingleOrDefault(item => item.ResponseId == @event.CorrelationId);

        if (entity == null)
        {
            return;
        }

        _logger.LogInformation("Change Script Body. ScriptId : {ScriptId}", @event.AggregateId);

        // The event's AggregateId is the duplicate, because the finish command targeted
        // DuplicateScriptId; the body and hash come from the values captured during the copy.
        var saveResult = await _changeScriptBodyHandler.HandleAsync(new ChangeScriptBody
        {
            AggregateId = @event.AggregateId,
            CorrelationId = @event.CorrelationId,
            IgnoreConcurrency = true,
            Body = entity.ScriptBody,
            Hash = entity.ScriptHash,
            ComposerId = entity.ComposerId
        }).ConfigureAwait(false);

        // A failed change throws, which leaves the entity in place and stops the chain.
        if (!saveResult.IsSuccessful)
        {
            throw saveResult.ToException("ChangeScriptBody");
        }
    }

    private async Task HandleAsync(ScriptBodyChanged @event)
    {
        if (RestoreRunning) return;

        var entity = _entityReader
            .Get().SingleOrDefault(item => item.ResponseId == @event.CorrelationId);

        if (entity == null)
        {
            return;
        }

        // Write protection is enabled only after the body has been applied, because this runs on
        // the ScriptBodyChanged event.
        var saveResult = await _enableWriteProtectionHandler.HandleAsync(new EnableWriteProtection()
        {
            AggregateId = @event.AggregateId,
            CorrelationId = @event.CorrelationId,
            IgnoreConcurrency = true
        }).ConfigureAwait(false);

        if (!saveResult.IsSuccessful)
        {
            throw saveResult.ToException("EnableWriteProtection");
        }
    }

    private async Task HandleAsync(WriteProtectionEnabled @event)
    {
        if (RestoreRunning) return;

        var entity = _entityReader
            .Get().SingleOrDefault(item => item.ResponseId == @event.CorrelationId);

        if (entity == null)
        {
            return;
        }

        // The finish result is not checked before the entity is deleted.
        await _duplicateFinishHandler.HandleAsync(new DuplicateScriptFinish()
        {
            AggregateId = @event.AggregateId,
            CorrelationId = @event.CorrelationId,
            IgnoreConcurrency = true
        }).ConfigureAwait(false);

        // Once the entity is removed, later events with this correlation id find nothing and are
        // ignored.
        await _entityWriter.DeleteAsync(entity).ConfigureAwait(false);
    }

    /// <summary>
    /// Unlike the step handlers, the projection handlers have no RestoreRunning check; a new script
    /// starts with Guid.Empty as its column until GraphColumnAdded sets it.
    /// </summary>
    private async Task HandleAsync(ScriptCreated @event)
    {
        var entity = new DuplicateScriptSagaScript(
            responseId: @event.AggregateId,
            versionNumber: 0,
            graphColumnId: default
        );

        await _scriptWriter.UpsertAsync(entity).ConfigureAwait(false);
    }

    private async Task HandleAsync(GraphColumnAdded @event)
    {
        // Single throws if the script's ScriptCreated event was never projected.
        var entity = _scriptReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        entity.GraphColumnId = @event.GraphColumnId;
        await _scriptWriter.UpsertAsync(entity).ConfigureAwait(false);
    }

    private async Task HandleAsync(GraphColumnRemoved @event)
    {
        var entity = _scriptReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        // Guid.Empty marks a script that has no column.
        entity.GraphColumnId = default;
        await _scriptWriter.UpsertAsync(entity).ConfigureAwait(false);
    }

    private async Task HandleAsync(ScriptDeleted @event)
    {
        // Single throws if no row exists for the script.
        var entity = _scriptReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        await _scriptWriter.DeleteAsync(entity).ConfigureAwait(false);
    }
}
