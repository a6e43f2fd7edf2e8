/*
 * Creates standard composers and maintains the read models that creation depends on. A
 * CreateComposer command is checked and turned into a CreateStandardComposer, built from a copy of
 * the single stored default script and its field lists. It is recorded as a pending saga entity
 * keyed by correlation id, then followed by a direct call that duplicates the default script for
 * the new composer, and only then is the composer aggregate saved. Event handlers on the script,
 * composer and field list streams keep the default script, composer names and field list read
 * models current. When the StandardComposerCreated event for a pending entity arrives, the entity
 * is removed and a CopyComposerFinish command is sent.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Events;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Script;
using SollaRix.Server.Contract.Notification.Graph;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateScripts;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.CreateComposersSaga;

/// <summary>
/// Acts both as the handler for CreateComposer and as a catch-up subscriber, and serializes its own
/// commands through a semaphore.
/// </summary>
public class CreateComposerSaga : SagaBase,
    IHandleCommand<CreateComposer>
{
    /// <summary>
    /// Used both to check whether a composer id already exists and to save the new composer
    /// aggregate.
    /// </summary>
    private readonly IAggregateRepository _repository;
    /// <summary>
    /// Default script read model; the IsDefaultScriptForComposer handler keeps at most one row
    /// here, which is why creation reads it with SingleOrDefault.
    /// </summary>
    private readonly IReadModelReader<CreateComposerSagaScript> _scriptReader;
    private readonly IReadModelWriter<CreateComposerSagaScript> _scriptWriter;
    /// <summary>
    /// Holds composer id, name and experiment flag, written for both standard and default composers
    /// and removed on deletion.
    /// </summary>
    private readonly IReadModelReader<CreateComposerSagaScriptComposer> _scriptComposerReader;
    private readonly IReadModelWriter<CreateComposerSagaScriptComposer> _scriptComposerWriter;
    /// <summary>
    /// Field lists with their fields, keyed by field list id; the default script row gains or loses
    /// entries from here as field lists are added to or removed from it.
    /// </summary>
    private readonly IReadModelReader<CreateComposerSagaInputFieldList> _fieldListReader;
    private readonly IReadModelWriter<CreateComposerSagaInputFieldList> _fieldListWriter;
    /// <summary>
    /// Pending creations, one per correlation id, written before the script duplication and removed
    /// when the matching StandardComposerCreated event is handled.
    /// </summary>
    private readonly IReadModelReader<CreateComposerSagaEntity> _entityReader;
    private readonly IReadModelWriter<CreateComposerSagaEntity> _entityWriter;

    /// <summary>
    /// Called directly rather than dispatched; the result of the duplicate call decides whether
    /// creation goes on.
    /// </summary>
    private readonly IHandleCommand<DuplicateScript> _duplicateScriptHandler;
    private readonly IHandleCommand<CopyComposerFinish> _copyComposerFinishHandler;

    private readonly ILogger<CreateComposerSaga> _logger;
    /// <summary>
    /// With a count of one, only one CreateComposer runs at a time on this instance.
    /// </summary>
    private readonly SemaphoreSlim _commandHandler = new(1, 1);

    public CreateComposerSaga(
        ICatchupSubscriptionHandler subscription,
        IAggregateRepository repository,
        IAggregatePositionRepository<CreateComposerSaga> position,
        IReadModelReader<CreateComposerSagaScript> scriptReader,
        IReadModelWriter<CreateComposerSagaScript> scriptWriter,
        IReadModelReader<CreateComposerSagaScriptComposer> scriptComposerReader,
        IReadModelWriter<CreateComposerSagaScriptComposer> scriptComposerWriter,
        IReadModelReader<CreateComposerSagaInputFieldList> fieldListReader,
        IReadModelWriter<CreateComposerSagaInputFieldList> fieldListWriter,
        IReadModelReader<CreateComposerSagaEntity> entityReader,
        IReadModelWriter<CreateComposerSagaEntity> entityWriter,
        IHandleCommand<DuplicateScript> duplicateScriptHandler,
        IHandleCommand<CopyComposerFinish> copyComposerFinishHandler,
        ILogger<CreateComposerSaga> logger,
        IMediator mediator,
        SagaSettings settings)
        : base(subscription, logger, mediator, settings)
    {
        _repository = repository;
        _scriptReader = scriptReader;
        _scriptWriter = scriptWriter;
        _scriptComposerReader = scriptComposerReader;
        _scriptComposerWriter = scriptComposerWriter;
        _fieldListReader = fieldListReader;
        _fieldListWriter = fieldListWriter;
        _entityReader = entityReader;
        _entityWriter = entityWriter;
        _duplicateScriptHandler = duplicateScriptHandler;
        _copyComposerFinishHandler = copyComposerFinishHandler;
        _logger = logger;

        // Subscribes the saga to events of the three aggregate types, with its progress kept in
        // the position repository.
        Register<CreateComposerSaga>(position,
            new ProjectionSettings(
                new List<Type>
                {
                    typeof(ScriptAggregate),
                    typeof(ComposerAggregate),
                    typeof(FieldListAggregate)
                },
                typeof(CreateComposerSaga)));
        
        //ScriptAggregate
        subscription.RegisterEventHandler<DuplicateScriptFinished>(HandleAsync);

        //ComposerAggregate
        subscription.RegisterEventHandler<StandardComposerCreated>(HandleAsync);

        //ScriptAggregate
        subscription.RegisterEventHandler<ScriptBodyChanged>(HandleAsync);
        subscription.RegisterEventHandler<IsDefaultScriptForComposer>(HandleAsync);
        // These two move field lists from the field list read model into or out of the default
        // script row, so FieldListCreated must already have been handled for the list id.
        subscription.RegisterEventHandler<FieldListAdded>(HandleAsync);
        subscription.RegisterEventHandler<FieldListRemoved>(HandleAsync);

        //ComposerAggregate
        subscription.RegisterEventHandler<DefaultComposerCreated>(HandleAsync);
        subscription.RegisterEventHandler<ComposerRenamed>(HandleAsync);
        subscription.RegisterEventHandler<ComposerDeleted>(HandleAsync);

        //FieldListAggregate
        subscription.RegisterEventHandler<FieldListCreated>(HandleAsync);
        // Every field list handler below except creation expects the list to exist and throws
        // through Single otherwise.
        subscription.RegisterEventHandler<FieldListDeleted>(HandleAsync);
        subscription.RegisterEventHandler<FieldListRenamed>(HandleAsync);
        subscription.RegisterEventHandler<FieldCreated>(HandleAsync);
        subscription.RegisterEventHandler<FieldRenamed>(HandleAsync);
        subscription.RegisterEventHandler<FieldUnitChanged>(HandleAsync);
        subscription.RegisterEventHandler<FieldValueTypeChanged>(HandleAsync);
        subscription.RegisterEventHandler<FieldDeleted>(HandleAsync);
    }

    /// <summary>
    /// Creates the composer in a fixed order: validate, reject a duplicate id, copy the default
    /// script, store the saga entity, duplicate the script, then save the composer and the optional
    /// open circuit voltage step.
    /// </summary>
    public async Task<CommandResult> HandleAsync(CreateComposer command)
    {
        // The wait and everything after it sit inside the try, so the finally releases the
        // semaphore on every return, including the early validation returns, and on exceptions.
        try
        {
            //serialize command execution to avoid concurrency issues in aggregate loading
            await _commandHandler.WaitAsync().ConfigureAwait(false);
            _logger.LogTrace("Executing {@Command}", command);
        
            // Only Error severity blocks creation; entries of any other severity pass through.
            if (command.ValidationResult.Any(item => item.Severity == ValidationErrorEnumeration.Error))
            {
                return command.ToUnsuccessfulCommandResult(_logger);
            }

            // A command for an id that already exists fails with code CreateComposerSaga_1 before
            // anything is written to the stores.
            if (await _repository.ExistsAsync<ComposerAggregate>(command.AggregateId).ConfigureAwait(false))
            {
                command.ValidationResult = command.ValidationResult.Append(new ValidationResult{ErrorCode = $"{nameof(CreateComposerSaga)}_1", Severity = ValidationErrorEnumeration.Error, ErrorMessage = $"Composer with Id {command.AggregateId} already exists"});
                return command.ToUnsuccessfulCommandResult(_logger);
            }
        
            // Zero rows fail with CreateComposerSaga_2; more than one row would make
            // SingleOrDefault throw, which the IsDefaultScriptForComposer handler prevents by
            // clearing the table first.
            var defaultScript = _scriptReader.Get().SingleOrDefault();
            if (defaultScript == null)
            {
                command.ValidationResult = command.ValidationResult.Append(new ValidationResult{ErrorCode = $"{nameof(CreateComposerSaga)}_2", Severity = ValidationErrorEnumeration.Error, PropertyName = "DefaultScript", ErrorMessage = "No Default Script found."});
                return command.ToUnsuccessfulCommandResult(_logger);
            }

            // Both ids are placed in the composer's script and in the DuplicateScript command, so
            // the duplicated script and the composer's reference to it share the same script and
            // graph column ids.
            var duplicateScriptId = Guid.NewGuid();
            var duplicateGraphColumnId = Guid.NewGuid();

            // Copies the field lists of the default script. Any list type other than
            // Input becomes Output. A field type outside the four mapped
            // ones throws and aborts the command.
            var fieldLists = defaultScript.FieldLists.Select(item => new AttachDefaultComposerFieldList
                {
                    Name = item.Name,
                    VersionNumber = item.VersionNumber,
                    FieldListType = item.ScriptFieldListType ==
                                    ScriptFieldListType.Input
                        ? AttachDefaultComposerFieldListType.Input
                        : AttachDefaultComposerFieldListType.Output,
                    FieldListId = item.ResponseId,
                    Fields = item.Fields.Select(field => new AttachDefaultComposerField
                        {
                            Name = field.Name,
                            Unit = field.Unit,
                            FieldId = field.FieldId,
                            FieldType = field.FieldType switch
                            {
                                ScriptFieldType.Text => AttachDefaultComposerFieldType.Text,
                                ScriptFieldType.Decimal => AttachDefaultComposerFieldType.Decimal,
                                ScriptFieldType.Integer => AttachDefaultComposerFieldType.Integer,
                                ScriptFieldType.Timespan => AttachDefaultComposerFieldType.Timespan,
                                _ => throw new ArgumentOutOfRangeException(nameof(field.FieldType), field.FieldType,
                                    null)
                            }
                        })
                        .ToList()
                })
                .ToList();

            // Name and description are fixed text; version and body are taken from the default
            // script read model as it stands at this moment.
            var defaultScriptForComposer = new AttachDefaultComposerScript
            {
                Name = "Composer Script",
                VersionNumber = defaultScript.VersionNumber,
                Description = "Standard Composer Script",
                Body = defaultScript.Body,
                ScriptId = duplicateScriptId,
                GraphColumnId = duplicateGraphColumnId,
                FieldLists = fieldLists
            };

            // Empty cell group and experiment ids together with IsExperimentComposer false create
            // a composer tied to no experiment; the limits and their SI prefixes pass through
            // unchanged from the command.
            var createCommand = new CreateStandardComposer
            {
                Name = command.Name,
                CorrelationId = command.CorrelationId,
                Description = command.Description,
                AggregateId = command.AggregateId,
                Script = defaultScriptForComposer,
                CellGroupId = Guid.Empty,
                ExperimentId = Guid.Empty,
                IsExperimentComposer = false,
                DelayCount = command.DelayCount,
                LimitI = command.LimitI,
                MaxLimitV12 = command.MaxLimitV12,
                MinLimitV12 = command.MinLimitV12,
                SiPrefixLimitI = command.SiPrefixLimitI,
                SiPrefixMaxLimitV12 = command.SiPrefixMaxLimitV12,
                SiPrefixMinLimitV12 = command.SiPrefixMinLimitV12
            };

            // Stored before the duplicate call so that the StandardComposerCreated handler can
            // find it by correlation id; the version starts at 0 and the CreateDefaultStep flag is
            // kept alongside the command.
            var entity = new CreateComposerSagaEntity(command.CorrelationId, 0, createCommand, command.CreateDefaultStep);
            await _entityWriter.UpsertAsync(entity).ConfigureAwait(false);
        
            // The source is the default script's id, ComposerId links the copy to the new
            // composer, and IgnoreConcurrency is set as it is for the step command below.
            var duplicateResult = await _duplicateScriptHandler.HandleAsync(new DuplicateScript
            {
                CorrelationId = command.CorrelationId,
                DuplicateGraphColumnId = duplicateGraphColumnId,
                DuplicateScriptId = duplicateScriptId,
                DuplicateScriptType = Contract.Contexts.ExperimentContext.Aggregate.Script.ScriptTypeEnum.Composer,
                AggregateId = defaultScript.ResponseId,
                ComposerId = command.AggregateId,
                IgnoreConcurrency = true
            }).ConfigureAwait(false);
                
            // A failed duplication is returned as it is; the composer aggregate is not saved and
            // the pending entity written above remains in the entity store.
            if (duplicateResult.IsSuccessful == false)
            {
                return duplicateResult;
            }

            // The composer is saved once right after construction, and saved a second time below
            // after the optional step.
            var aggregate = new ComposerAggregate(createCommand, _logger);
            await aggregate.SaveAsync(_repository).ConfigureAwait(false);

            // The optional first step is always an open circuit voltage step with a fresh id, and it is marked as
            // already validated.
            if (command.CreateDefaultStep)
            {
                var createComposerStep= new CreateComposerStep
                {
                    IgnoreConcurrency = true,
                    AggregateId = createCommand.AggregateId,
                    CorrelationId = createCommand.CorrelationId,
                    IsValidated = true,
                    StepType = ComposerStepTypeEnum.OpenCircuitVoltage,
                    ComposerStepId = Guid.NewGuid()
                };
                // The step is processed on the same instance that was just saved, so no reload
                // happens before the second save.
                aggregate.Process(createComposerStep);
            }

            // Only the result of this second save is returned to the caller.
            return (await aggregate.SaveAsync(_repository).ConfigureAwait(false)).ToCommandResult();
        }
        finally
        {
            _commandHandler.Release();
        }        
    }

    #region ScriptAggregate
    private async Task HandleAsync(DuplicateScriptFinished @event)
    {
        if (RestoreRunning)
        {
            return;
        }

        var entity = _entityReader.Get().SingleOrDefault(item => item.ResponseId == @event.CorrelationId);
    }
    #endregion

    #region ComposerAggregate
    private async Task HandleAsync(StandardComposerCreated @event)
    {
        // Written before the restore check, so replaying the stream rebuilds the composer read
        // model while the command below is not sent again.
        await _scriptComposerWriter.UpsertAsync(new CreateComposerSagaScriptComposer(@event.AggregateId, 0, @event.Name, @event.IsExperimentComposer)).ConfigureAwait(false);
        
        if (RestoreRunning)
        {
            return;
        }
        
        // Composers whose correlation id has no pending entity end here, so only creations started
        // by this saga's command handler lead to CopyComposerFinish.
        var entity = _entityReader.Get().SingleOrDefault(item => item.ResponseId == @event.CorrelationId);
        if (entity == null)
        {
            return;
        }
        
        // The entity is deleted before the command is sent, so a second event with the same
        // correlation id finds nothing and stops above.
        await _entityWriter.DeleteAsync(entity).ConfigureAwait(false);
        // The composer id comes from the stored CreateStandardComposer and the correlation id from
        // the entity key.
        await _copyComposerFinishHandler.HandleAsync(new CopyComposerFinish
            {
                IgnoreConcurrency = true,
                AggregateId = entity.CreateComposerCommand.AggregateId,
                CorrelationId = entity.ResponseId
            })
            .ConfigureAwait(false);
    }


    #endregion

    #region ScriptAggregate
    private async Task HandleAsync(IsDefaultScriptForComposer @event)
    {
        // Clearing first leaves exactly one default script row, the most recently marked one,
        // stored with version 0 and the event's body.
        await _scriptWriter.DeleteAllAsync().ConfigureAwait(false);
        await _scriptWriter.UpsertAsync(new CreateComposerSagaScript(@event.AggregateId, 0, @event.Body))
            .ConfigureAwait(false);
    }

    private async Task HandleAsync(ScriptBodyChanged @event)
    {
        // Body changes for any script other than the stored default are ignored.
        var readModel = _scriptReader.Get().SingleOrDefault(item => item.ResponseId == @event.AggregateId);
        if (readModel == null)
        {
            return;
        }

        readModel.Body = @event.Body;
        await _scriptWriter.UpsertAsync(readModel).ConfigureAwait(false);
    }
    #endregion

    #region ComposerAggregate
    private async Task HandleAsync(DefaultComposerCreated @event)
    {
        // Default composers join the same read model as standard ones, with the same shape.
        await _scriptComposerWriter.UpsertAsync(new CreateComposerSagaScriptComposer(@event.AggregateId, 0, @event.Name, @event.IsExperimentComposer)).ConfigureAwait(false);
    }

    private async Task HandleAsync(ComposerRenamed @event)
    {
        // Single throws when the composer was never recorded or appears twice, which aborts the
        // handler.
        var readModel = _scriptComposerReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        readModel.Name = @event.Name;
        await _scriptComposerWriter.UpsertAsync(readModel).ConfigureAwait(false);
    }

    private async Task HandleAsync(ComposerDeleted @event)
    {
        var readModel = _scriptComposerReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        await _scriptComposerWriter.DeleteAsync(readModel).ConfigureAwait(false);
    }

    #endregion
    #region FieldListAggregate
    private async Task HandleAsync(FieldListCreated @event)
    {
        // Each field's type is mapped through ToScriptFieldType, so an unmapped type throws before
        // anything is written.
        var readModel = new CreateComposerSagaInputFieldList(@event.AggregateId, 0, @event.Name)
        {
            Fields = @event.Fields.Select(item =>
                new CreateComposerSagaField(item.FieldId, item.Name, item.Unit, ToScriptFieldType(item.FieldType)))
                .ToList()
        };
        await _fieldListWriter.UpsertAsync(readModel).ConfigureAwait(false);
    }

    private async Task HandleAsync(FieldListRenamed @event)
    {
        // The modifying handlers load the whole list, change it in memory and upsert it back as
        // one record.
        var readModel = _fieldListReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        readModel.Name = @event.Name;
        await _fieldListWriter.UpsertAsync(readModel).ConfigureAwait(false);
    }

    private async Task HandleAsync(FieldListDeleted @event)
    {
        var readModel = _fieldListReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        await _fieldListWriter.DeleteAsync(readModel).ConfigureAwait(false);
    }

    private async Task HandleAsync(FieldCreated @event)
    {
        var readModel = _fieldListReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        readModel.Fields.Add(new CreateComposerSagaField(@event.FieldId, @event.Name, @event.Unit, ToScriptFieldType(@event.FieldType)));
        await _fieldListWriter.UpsertAsync(readModel).ConfigureAwait(false);
    }

    private async Task HandleAsync(FieldRenamed @event)
    {
        var readModel = _fieldListReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        // The field must exist exactly once in the list; otherwise Single throws and the upsert is
        // skipped.
        readModel.Fields.Single(item => item.FieldId == @event.FieldId).Name = @event.Name;
        await _fieldListWriter.UpsertAsync(readModel).ConfigureAwait(false);
    }

    private async Task HandleAsync(FieldUnitChanged @event)
    {
        var readModel = _fieldListReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        readModel.Fields.Single(item => item.FieldId == @event.FieldId).Unit = @event.Unit;
        await _fieldListWriter.UpsertAsync(readModel).ConfigureAwait(false);
    }

    private async Task HandleAsync(FieldValueTypeChanged @event)
    {
        var readModel = _fieldListReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        readModel.Fields.Single(item => item.FieldId == @event.FieldId).FieldType = ToScriptFieldType(@event.Type);
        await _fieldListWriter.UpsertAsync(readModel).ConfigureAwait(false);
    }

    private async Task HandleAsync(FieldDeleted @event)
    {
        var readModel = _fieldListReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        var field  = readModel.Fields.Single(item => item.FieldId == @event.FieldId);
        // The instance found above is removed, then the list without it is stored.
        readModel.Fields.Remove(field);
        await _fieldListWriter.UpsertAsync(readModel).ConfigureAwait(false);
    }

    private async Task HandleAsync(FieldListAdded @event)
    {
        // Field lists added to scripts other than the stored default are ignored.
        var script = _scriptReader.Get().SingleOrDefault(item => item.ResponseId == @event.AggregateId);
        if (script == null)
        {
            return;
        }
        
        // The list must already exist in the field list read model, so FieldListCreated has to
        // come earlier in the stream.
        var fieldList = _fieldListReader.Get().Single(item => item.ResponseId == @event.FileListId);
        script.FieldLists.Add(fieldList);
        await _scriptWriter.UpsertAsync(script).ConfigureAwait(false);
    }
    
    private async Task HandleAsync(FieldListRemoved @event)
    {
        // Same guard as for FieldListAdded: only the stored default script is changed.
        var script = _scriptReader.Get().SingleOrDefault(item => item.ResponseId == @event.AggregateId);
        if (script == null)
        {
            return;
        }
        
        var fieldList = _fieldListReader.Get().Single(item => item.ResponseId == @event.FileListId);
        script.FieldLists.Remove(fieldList);
        await _scriptWriter.UpsertAsync(script).ConfigureAwait(false);
    }


    #endregion

    /// <summary>
    /// Maps the four field list field types to the script field types of the same name, for example
    /// FieldType.Integer to ScriptFieldType.Integer; any other value throws
    /// ArgumentOutOfRangeException, which fails the calling event handler.
    /// </summary>
    private ScriptFieldType ToScriptFieldType(FieldType fieldType)
    {
        return fieldType switch
        {
            FieldType.Text => ScriptFieldType.Text,
            FieldType.Decimal => ScriptFieldType.Decimal,
            FieldType.Integer => ScriptFieldType.Integer,
            FieldType.Timespan => ScriptFieldType.Timespan,
            _ => throw new ArgumentOutOfRangeException(nameof(fieldType), fieldType, null)
        };
    }
}    
