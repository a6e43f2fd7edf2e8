/*
 * Creates a composer inside an experiment as a chain of commands and events tied together by the
 * command's correlation id. The incoming command is validated and turned into a stored
 * CreateStandardComposer built from the one tracked default script. A DuplicateScript command then
 * starts the chain. DuplicateScriptFinished saves the composer, StandardComposerCreated adds it to
 * the experiment, and ExperimentComposerAdded either creates a default step or finishes the copy;
 * after a step, ComposerStepInitialized finishes it. Alongside this, the remaining handlers keep
 * local read models of the default script, the composers and the field lists current, so the
 * command can read the default script without loading aggregates. Handlers that send commands
 * return early while RestoreRunning is set, but the read-model handlers still run during replay.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Script;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Notification.Graph;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Step;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateScripts;
using MediatR;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ComposerStepTypeEnum = SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer.ComposerStepTypeEnum;
using ScriptTypeEnum = SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Script.ScriptTypeEnum;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.CreateComposerInExperiments
{
    /// <summary>
    /// Handles the starting command directly and, through SagaBase, follows events from the four
    /// aggregate types registered in the constructor; each step after the command runs in the event
    /// handler for the previous step's event.
    /// </summary>
    public class CreateComposerInExperimentSaga
        : SagaBase, IHandleCommand<CreateComposerInExperiment>
    {
        private readonly IAggregateRepository _repository;
        private readonly ILogger<CreateComposerInExperimentSaga> _logger;

        /// <summary>
        /// Holds the default composer script with its body and attached field lists;
        /// IsDefaultScriptForComposer clears it before writing, so the command expects zero or one
        /// entry.
        /// </summary>
        private readonly IReadModelReader<CreateComposerInExperimentSagaScript>
            _scriptReader;

        private readonly IReadModelWriter<CreateComposerInExperimentSagaScript>
            _scriptWriter;

        /// <summary>
        /// Composer entries keyed by composer aggregate id, kept in step with create, rename and
        /// delete events.
        /// </summary>
        private readonly IReadModelReader<CreateComposerInExperimentSagaScriptComposer>
            _scriptComposerReader;

        private readonly IReadModelWriter<CreateComposerInExperimentSagaScriptComposer>
            _scriptComposerWriter;

        /// <summary>
        /// Field lists keyed by field list aggregate id, with their fields; FieldListAdded and
        /// FieldListRemoved attach or detach them on the default script.
        /// </summary>
        private readonly IReadModelReader<CreateComposerInExperimentSagaInputFieldList>
            _fieldListReader;

        private readonly IReadModelWriter<CreateComposerInExperimentSagaInputFieldList>
            _fieldListWriter;

        /// <summary>
        /// One entry per in-flight creation, keyed by correlation id (ResponseId); it carries the
        /// pending CreateStandardComposer and the CreateDefaultStep flag, and is deleted when the
        /// chain finishes.
        /// </summary>
        private readonly IReadModelReader<CreateComposerInExperimentSagaEntity>
            _entityReader;

        private readonly IReadModelWriter<CreateComposerInExperimentSagaEntity>
            _entityWriter;


        /// <summary>
        /// Lets one CreateComposerInExperiment run at a time; it is released in the finally block,
        /// so early returns and exceptions also free it.
        /// </summary>
        private readonly SemaphoreSlim _commandHandler = new SemaphoreSlim(1, 1);
        private readonly IHandleCommand<ExperimentAddComposer> _experimentAddComposerHandler;
        private readonly IHandleCommand<DuplicateScript> _duplicateScriptHandler;
        private readonly IHandleCommand<CopyComposerFinish> _composerCopyFinishedHandler;
        private readonly IHandleCommand<CreateComposerStep> _createComposerStepHandler;

        public CreateComposerInExperimentSaga
        (
            ICatchupSubscriptionHandler subscription,
            IAggregateRepository repository,
            IAggregatePositionRepository<CreateComposerInExperimentSaga> position,
            ILogger<CreateComposerInExperimentSaga> logger,
            IReadModelReader<CreateComposerInExperimentSagaScript> scriptReader,
            IReadModelWriter<CreateComposerInExperimentSagaScript> scriptWriter,
            IReadModelReader<CreateComposerInExperimentSagaScriptComposer> scriptComposerReader,
            IReadModelWriter<CreateComposerInExperimentSagaScriptComposer> scriptComposerWriter,
            IReadModelReader<CreateComposerInExperimentSagaInputFieldList> fieldListReader,
            IReadModelWriter<CreateComposerInExperimentSagaInputFieldList> fieldListWriter,
            IReadModelReader<CreateComposerInExperimentSagaEntity> entityReader,
            IReadModelWriter<CreateComposerInExperimentSagaEntity> entityWriter,
            IHandleCommand<ExperimentAddComposer> experimentAddComposerHandler,
            IHandleCommand<DuplicateScript> duplicateScriptHandler,
            IHandleCommand<CopyComposerFinish> composerCopyFinishedHandler,
            IHandleCommand<CreateComposerStep> createComposerStepHandler,
            IMediator mediator,
            SagaSettings settings
        )
            : base(subscription, logger, mediator, settings)
        {
            _repository = repository;
            _logger = logger;
            _scriptReader = scriptReader;
            _scriptWriter = scriptWriter;
            _scriptComposerReader = scriptComposerReader;
            _scriptComposerWriter = scriptComposerWriter;
            _fieldListReader = fieldListReader;
            _fieldListWriter = fieldListWriter;
            _entityReader = entityReader;
            _entityWriter = entityWriter;
            _experimentAddComposerHandler = experimentAddComposerHandler;
            _duplicateScriptHandler = duplicateScriptHandler;
            _composerCopyFinishedHandler = composerCopyFinishedHandler;
            _createComposerStepHandler = createComposerStepHandler;

            // Registers the saga's stored position and the aggregate types whose streams feed the
            // event handlers below.
            Register
            (
                position,
                new ProjectionSettings
                (
                    new List<Type>
                    {
                        typeof(ExperimentDefinitionAggregate),
                        typeof(ComposerAggregate),
                        typeof(ScriptAggregate),
                        typeof(FieldListAggregate),
                    },
                    typeof(CreateComposerInExperimentSaga)
                )
            );

            // Each registration binds to the private HandleAsync overload whose parameter type
            // matches the event, chosen by overload resolution.
            subscription.RegisterEventHandler<ExperimentComposerAdded>(HandleAsync);
            subscription.RegisterEventHandler<StandardComposerCreated>(HandleAsync);
            subscription.RegisterEventHandler<ComposerStepInitialized>(HandleAsync);
            subscription.RegisterEventHandler<DuplicateScriptFinished>(HandleAsync);
            subscription.RegisterEventHandler<ScriptBodyChanged>(HandleAsync);
            subscription.RegisterEventHandler<IsDefaultScriptForComposer>(HandleAsync);
            subscription.RegisterEventHandler<FieldListAdded>(HandleAsync);
            subscription.RegisterEventHandler<FieldListRemoved>(HandleAsync);
            subscription.RegisterEventHandler<DefaultComposerCreated>(HandleAsync);
            subscription.RegisterEventHandler<ComposerRenamed>(HandleAsync);
            subscription.RegisterEventHandler<ComposerDeleted>(HandleAsync);
            subscription.RegisterEventHandler<FieldListCreated>(HandleAsync);
            subscription.RegisterEventHandler<FieldListDeleted>(HandleAsync);
            subscription.RegisterEventHandler<FieldListRenamed>(HandleAsync);
            subscription.RegisterEventHandler<FieldCreated>(HandleAsync);
            subscription.RegisterEventHandler<FieldRenamed>(HandleAsync);
            subscription.RegisterEventHandler<FieldUnitChanged>(HandleAsync);
            subscription.RegisterEventHandler<FieldValueTypeChanged>(HandleAsync);
            subscription.RegisterEventHandler<FieldDeleted>(HandleAsync);
        }

        #region CreateComposerInExperiment
        public async Task<CommandResult> HandleAsync(CreateComposerInExperiment command)
        {
            try
            {
                // The wait sits inside the try, so every path out of the method passes through the
                // Release in finally.
                await _commandHandler.WaitAsync().ConfigureAwait(false);
                _logger.LogTrace("Executing {@Command}", command);

                // Validation results arrive already attached to the command; any result with Error
                // severity stops here before anything is written, while warnings pass.
                if (command.ValidationResult.Any(item => item.Severity == ValidationErrorEnumeration.Error))
                    return command.ToUnsuccessfulCommandResult(_logger);

                // The new composer id must not already exist as an aggregate; the error appended
                // here uses code suffix _1, the missing default script below uses _2.
                if (await _repository
                        .ExistsAsync<ComposerAggregate>(command.ComposerId)
                        .ConfigureAwait(false))
                {
                    command.ValidationResult = command.ValidationResult.Append(
                        new ValidationResult
                        {
                            ErrorCode = $"{nameof(CreateComposerInExperimentSaga)}_1",
                            Severity = ValidationErrorEnumeration.Error,
                            ErrorMessage = $"Composer with Id {command.ComposerId} already exists",
                        }
                    );

                    return command.ToUnsuccessfulCommandResult(_logger);
                }


                // SingleOrDefault returns null when no default script is tracked and throws if
                // more than one is stored.
                var defaultScript = _scriptReader
                    .Get()
                    .SingleOrDefault();

                if (defaultScript == null)
                {
                    command.ValidationResult = command.ValidationResult.Append(
                        new ValidationResult
                        {
                            ErrorCode = $"{nameof(CreateComposerInExperimentSaga)}_2",
                            Severity = ValidationErrorEnumeration.Error,
                            PropertyName = "DefaultScript",
                            ErrorMessage = "No Default Script found.",
                        }
                    );

                    return command.ToUnsuccessfulCommandResult(_logger);
                }

                // The same two new ids go into the attached script and into the DuplicateScript
                // command, so the duplicated script and the composer refer to the same script and
                // graph column.
                var duplicateScriptId = Guid.NewGuid();
                var duplicateGraphColumnId = Guid.NewGuid();

                // Copies the default script's field lists into the attach model: an Input list
                // stays Input and any other list type becomes Output, and each of the four field
                // types maps one to one. For example, an Input list with a Decimal field becomes
                // an Input list with a Decimal field. An unknown field type throws
                // ArgumentOutOfRangeException, which leaves the method through finally.
                var script = new AttachDefaultComposerScript
                {
                    Name = "Composer Script",
                    Description = "Standard Composer Script",
                    Body = defaultScript.Body,
                    ScriptId = duplicateScriptId,
                    GraphColumnId = duplicateGraphColumnId,
                    FieldLists = defaultScript.FieldLists.Select(item => new AttachDefaultComposerFieldList
                    {
                        Name = item.Name,
                        VersionNumber = item.VersionNumber,
                        FieldListType = item.ScriptFieldListType == ScriptFieldListType.Input
                            ? AttachDefaultComposerFieldListType.Input
                            : AttachDefaultComposerFieldListType.Output,
                        FieldListId = item.ResponseId,
                        Fields = item.Fields.Select(field => new AttachDefaultComposerField
                        {
                            Name = field.Name,
                            Unit = field.Unit,
                            FieldType = field.FieldType switch
                            {
                                ScriptFieldType.Text => AttachDefaultComposerFieldType.Text,
                                ScriptFieldType.Decimal => AttachDefaultComposerFieldType.Decimal,
                                ScriptFieldType.Integer => AttachDefaultComposerFieldType.Integer,
                                ScriptFieldType.Timespan => AttachDefaultComposerFieldType.Timespan,
                                _ => throw new ArgumentOutOfRangeException(nameof(field.FieldType), field.FieldType, null)
                            },
                            FieldId = field.FieldId,
                        }).ToList(),
                    }).ToList(),
                };

                // The composer is not created yet; this command is stored in the entity and
                // executed only when the script duplicate has finished. ExperimentId comes from
                // the command's AggregateId, so the command targets the experiment, while
                // AggregateId here is the new composer id.
                var createStandardComposer = new CreateStandardComposer
                {
                    Name = command.Name,
                    CorrelationId = command.CorrelationId,
                    Description = command.Description,
                    AggregateId = command.ComposerId,
                    Script = script,
                    CellGroupId = command.CellGroupId,
                    ExperimentId = command.AggregateId,
                    IsExperimentComposer = true,
                    DelayCount = command.DelayCount,
                    LimitI = command.LimitI,
                    MaxLimitV12 = command.MaxLimitV12,
                    MinLimitV12 = command.MinLimitV12,
                    SiPrefixLimitI = command.SiPrefixLimitI,
                    SiPrefixMaxLimitV12 = command.SiPrefixMaxLimitV12,
                    SiPrefixMinLimitV12 = command.SiPrefixMinLimitV12,
                };

                // CreateDefaultStep is kept so the ExperimentComposerAdded handler can later
                // choose between adding a step and finishing straight away.
                var entity = new CreateComposerInExperimentSagaEntity(
                    command.CorrelationId,
                    0,
                    createStandardComposer,
                    command.CreateDefaultStep
                );

                // The entity must be written before DuplicateScript is sent, because the
                // DuplicateScriptFinished handler finds it by correlation id and ignores the event
                // if it is missing.
                await _entityWriter
                    .UpsertAsync(entity)
                    .ConfigureAwait(false);

                // Duplicates the default script (its ResponseId is the source aggregate) into the
                // new script id as a composer script, passing the same correlation id so the
                // finish event can be matched.
                var result = await _duplicateScriptHandler
                    .HandleAsync(new DuplicateScript
                    {
                        CorrelationId = command.CorrelationId,
                        DuplicateGraphColumnId = duplicateGraphColumnId,
                        DuplicateScriptId = duplicateScriptId,
                        DuplicateScriptType = ScriptTypeEnum.Composer,
                        AggregateId = defaultScript.ResponseId,
                        ComposerId = command.ComposerId,
                        IgnoreConcurrency = true,
                    })
                    .ConfigureAwait(false);

                // A failed duplicate result goes back to the caller unchanged.
                if (!result.IsSuccessful)
                    return result;

                // Success here only means the chain has started; the composer aggregate is created
                // later by the event handlers, and the result carries the experiment id.
                return new CommandResult
                {
                    AggregateId = command.AggregateId,
                    IsSuccessful = true,
                };
            }
            finally
            {
                _commandHandler.Release();
            }
        }

        /// <summary>
        /// Second step: when the duplicated script is ready, the stored CreateStandardComposer is
        /// executed. Skipped during restore so replayed events do not repeat the side effect, and
        /// ignored when no entity matches the correlation id, as for duplicates started elsewhere.
        /// </summary>
        private async Task HandleAsync(DuplicateScriptFinished @event)
        {
            if (RestoreRunning)
                return;

            var entity = _entityReader
                .Get()
                .SingleOrDefault(item => item.ResponseId == @event.CorrelationId);

            if (entity == null)
                return;

            var createStandardComposer = entity.CreateStandardComposer;

            _logger.LogInformation
            (
                "Create new Composer. ComposerId: {ComposerId}, ScriptId : {ScriptId}",
                createStandardComposer.AggregateId,
                createStandardComposer.Script.ScriptId
            );

            // The new ComposerAggregate is built from the stored command and saved; a failed save
            // throws so the event handling fails instead of silently stopping the chain.
            var result = (await
                new ComposerAggregate(entity.CreateStandardComposer, _logger)
                    .SaveAsync(_repository)
                    .ConfigureAwait(false))
                .ToCommandResult();

            if (!result.IsSuccessful)
                throw result.ToException(nameof(CreateStandardComposer));
        }

        /// <summary>
        /// Third step. The composer read model is written before the restore check so it is rebuilt
        /// during replay; only the follow-up command depends on a live, matching entity.
        /// </summary>
        private async Task HandleAsync(StandardComposerCreated @event)
        {
            await _scriptComposerWriter
                .UpsertAsync(new CreateComposerInExperimentSagaScriptComposer(
                    @event.AggregateId,
                    0,
                    @event.Name,
                    @event.ExperimentId,
                    @event.CellGroupId,
                    @event.IsExperimentComposer
                ))
                .ConfigureAwait(false);

            if (RestoreRunning)
                return;

            var entity = _entityReader
                .Get()
                .SingleOrDefault(item => item.ResponseId == @event.CorrelationId);

            if (entity == null)
                return;

            var composer = entity.CreateStandardComposer;

            _logger.LogInformation
            (
                "Adding Composer to Experiment {ExperimentId}, CellGroup {CellGroupId}. ComposerId: {ComposerId}",
                composer.ExperimentId,
                composer.CellGroupId,
                composer.AggregateId
            );

            // Links the new composer and its duplicated script and graph column to the
            // experiment's cell group. ScriptType uses the ExperimentDefinitions enum, not the
            // ScriptTypeEnum aliased at the top of the file.
            var command = new ExperimentAddComposer
            {
                IsComposerComplete = true,
                AggregateId = composer.ExperimentId,
                CellGroupId = composer.CellGroupId,
                ComposerId = composer.AggregateId,
                ScriptId = composer.Script.ScriptId,
                GraphColumnId = composer.Script.GraphColumnId,
                ComposerName = composer.Name,
                ComposerDescription = composer.Description,
                CorrelationId = entity.ResponseId,
                ScriptType = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.ScriptTypeEnum.Composer,
                IgnoreConcurrency = true,
            };

            var result = await _experimentAddComposerHandler
                .HandleAsync(command)
                .ConfigureAwait(false);

            if (!result.IsSuccessful)
                throw result.ToException(nameof(ExperimentAddComposer));
        }

        /// <summary>
        /// Fourth step, which branches on CreateDefaultStep: true adds an open-circuit-voltage step
        /// and keeps the entity until ComposerStepInitialized, while false deletes the entity and
        /// sends CopyComposerFinish at once.
        /// </summary>
        private async Task HandleAsync(ExperimentComposerAdded @event)
        {
            if (RestoreRunning)
                return;

            var entity = _entityReader
                .Get()
                .SingleOrDefault(item => item.ResponseId == @event.CorrelationId);

            if (entity == null)
                return;

            var createStandardComposer = entity.CreateStandardComposer;

            if (entity.CreateDefaultStep)
            {
                // The step gets a new id and is marked as validated, and the correlation id is
                // passed on so ComposerStepInitialized can find the same entity.
                var command = new CreateComposerStep
                {
                    IgnoreConcurrency = true,
                    AggregateId = createStandardComposer.AggregateId,
                    CorrelationId = entity.ResponseId,
                    IsValidated = true,
                    StepType = ComposerStepTypeEnum.OpenCircuitVoltage,
                    ComposerStepId = Guid.NewGuid(),
                };

                var result = await _createComposerStepHandler
                    .HandleAsync(command)
                    .ConfigureAwait(false);

                if (!result.IsSuccessful)
                    throw result.ToException(nameof(CreateComposerStep));
            }
            else
            {
                // The entity is removed before the finish command, so any later event with this
                // correlation id finds nothing and is ignored.
                await _entityWriter
                    .DeleteAsync(entity)
                    .ConfigureAwait(false);

                var command = new CopyComposerFinish
                {
                    IgnoreConcurrency = true,
                    AggregateId = createStandardComposer.AggregateId,
                    CorrelationId = entity.ResponseId,
                };

                await _composerCopyFinishedHandler
                    .HandleAsync(command)
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Final step of the default-step path: deletes the entity and sends CopyComposerFinish for
        /// the composer, the same as the branch without a step.
        /// </summary>
        private async Task HandleAsync(ComposerStepInitialized @event)
        {
            if (RestoreRunning)
                return;

            var entity = _entityReader
                .Get()
                .SingleOrDefault(item => item.ResponseId == @event.CorrelationId);

            if (entity == null)
                return;

            await _entityWriter
                .DeleteAsync(entity)
                .ConfigureAwait(false);

            var command = new CopyComposerFinish
            {
                IgnoreConcurrency = true,
                AggregateId = entity.CreateStandardComposer.AggregateId,
                CorrelationId = entity.ResponseId,
            };

            await _composerCopyFinishedHandler
                .HandleAsync(command)
                .ConfigureAwait(false);
        }

        #endregion

        #region Script

        /// <summary>
        /// Clearing all entries before the upsert keeps at most one default script, so the
        /// SingleOrDefault in the command handler does not throw because of an earlier default.
        /// </summary>
        private async Task HandleAsync(IsDefaultScriptForComposer @event)
        {
            await _scriptWriter
                .DeleteAllAsync()
                .ConfigureAwait(false);

            await _scriptWriter.
                UpsertAsync(new CreateComposerInExperimentSagaScript(
                    @event.AggregateId,
                    0,
                    @event.Body
                ))
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Only the tracked default script is updated; body changes to any other script find no
        /// entry and are ignored.
        /// </summary>
        private async Task HandleAsync(ScriptBodyChanged @event)
        {
            var script = _scriptReader
                .Get()
                .SingleOrDefault(item => item.ResponseId == @event.AggregateId);

            if (script == null)
                return;

            script.Body = @event.Body;

            await _scriptWriter
                .UpsertAsync(script)
                .ConfigureAwait(false);
        }

        #endregion

        #region Composer

        /// <summary>
        /// Composers created as default composers go into the same read model as standard ones,
        /// with the same fields.
        /// </summary>
        private async Task HandleAsync(DefaultComposerCreated @event)
        {
            await _scriptComposerWriter
                .UpsertAsync(new CreateComposerInExperimentSagaScriptComposer(
                    @event.AggregateId,
                    0,
                    @event.Name,
                    @event.ExperimentId,
                    @event.CellGroupId,
                    @event.IsExperimentComposer
                ))
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Single requires the composer to be present exactly once in the read model; otherwise the
        /// handler throws.
        /// </summary>
        private async Task HandleAsync(ComposerRenamed @event)
        {
            var composer = _scriptComposerReader
                .Get()
                .Single(item => item.ResponseId == @event.AggregateId);

            composer.Name = @event.Name;

            await _scriptComposerWriter
                .UpsertAsync(composer)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// The composer must be tracked exactly once; its read-model entry is removed.
        /// </summary>
        private async Task HandleAsync(ComposerDeleted @event)
        {
            var composer = _scriptComposerReader
                .Get()
                .Single(item => item.ResponseId == @event.AggregateId);

            await _scriptComposerWriter
                .DeleteAsync(composer)
                .ConfigureAwait(false);
        }

        #endregion

        #region FieldList

        /// <summary>
        /// Field types are converted with ToScriptFieldType, so an unknown type throws and nothing
        /// is stored.
        /// </summary>
        private async Task HandleAsync(FieldListCreated @event)
        {
            var fieldList = new CreateComposerInExperimentSagaInputFieldList(@event.AggregateId, 0, @event.Name)
            {
                Fields = @event.Fields.Select(item => new CreateComposerInExperimentSagaField
                    (
                        item.FieldId,
                        item.Name,
                        item.Unit,
                        ToScriptFieldType(item.FieldType)
                    ))
                    .ToList(),
            };

            await _fieldListWriter
                .UpsertAsync(fieldList)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// The field list must already be tracked exactly once; only its name is changed.
        /// </summary>
        private async Task HandleAsync(FieldListRenamed @event)
        {
            var fieldList = _fieldListReader
                .Get()
                .Single(item => item.ResponseId == @event.AggregateId);

            fieldList.Name = @event.Name;

            await _fieldListWriter
                .UpsertAsync(fieldList)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Removes the tracked field list, which must exist exactly once.
        /// </summary>
        private async Task HandleAsync(FieldListDeleted @event)
        {
            var fieldList = _fieldListReader
                .Get()
                .Single(item => item.ResponseId == @event.AggregateId);

            await _fieldListWriter
                .DeleteAsync(fieldList)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Appends the new field to its list, converting its type the same way as on creation.
        /// </summary>
        private async Task HandleAsync(FieldCreated @event)
        {
            var fieldList = _fieldListReader
                .Get()
                .Single(item => item.ResponseId == @event.AggregateId);

            fieldList.Fields.Add(new CreateComposerInExperimentSagaField
            (
                @event.FieldId,
                @event.Name,
                @event.Unit,
                ToScriptFieldType(@event.FieldType)
            ));

            await _fieldListWriter
                .UpsertAsync(fieldList)
                .ConfigureAwait(false);
        }

        private async Task HandleAsync(FieldRenamed @event)
        {
            var fieldList = _fieldListReader
                .Get()
                .Single(item => item.ResponseId == @event.AggregateId);

            // The field must occur exactly once in the list; Single throws on zero or several
            // matches.
            fieldList.Fields
                .Single(item => item.FieldId == @event.FieldId)
                .Name = @event.Name;

            await _fieldListWriter
                .UpsertAsync(fieldList)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Same lookup rules as a rename; only the unit changes.
        /// </summary>
        private async Task HandleAsync(FieldUnitChanged @event)
        {
            var fieldList = _fieldListReader
                .Get()
                .Single(item => item.ResponseId == @event.AggregateId);

            fieldList.Fields
                .Single(item => item.FieldId == @event.FieldId)
                .Unit = @event.Unit;

            await _fieldListWriter
                .UpsertAsync(fieldList)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Converts the new type with ToScriptFieldType; an unknown type throws before anything is
        /// written.
        /// </summary>
        private async Task HandleAsync(FieldValueTypeChanged @event)
        {
            var fieldList = _fieldListReader
                .Get()
                .Single(item => item.ResponseId == @event.AggregateId);

            fieldList.Fields
                .Single(item => item.FieldId == @event.FieldId)
                .FieldType = ToScriptFieldType(@event.Type);

            await _fieldListWriter
                .UpsertAsync(fieldList)
                .ConfigureAwait(false);
        }

        private async Task HandleAsync(FieldDeleted @event)
        {
            var fieldList = _fieldListReader
                .Get()
                .Single(item => item.ResponseId == @event.AggregateId);

            // Looks up the field first so Remove gets the instance held in the list.
            var field = fieldList.Fields
                .Single(item => item.FieldId == @event.FieldId);

            fieldList.Fields.Remove(field);

            await _fieldListWriter
                .UpsertAsync(fieldList)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// AggregateId is the script and FileListId the field list. Only the tracked default script
        /// is changed; for any other script the event is ignored. The field list must already be in
        /// the field list read model, so FieldListCreated has to be handled first.
        /// </summary>
        private async Task HandleAsync(FieldListAdded @event)
        {
            var script = _scriptReader
                .Get()
                .SingleOrDefault(item => item.ResponseId == @event.AggregateId);

            if (script == null)
                return;

            var fieldList = _fieldListReader
                .Get()
                .Single(item => item.ResponseId == @event.FileListId);

            script.FieldLists.Add(fieldList);

            await _scriptWriter
                .UpsertAsync(script)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Mirrors FieldListAdded: it ignores scripts other than the default, then detaches the
        /// field list looked up by FileListId.
        /// </summary>
        private async Task HandleAsync(FieldListRemoved @event)
        {
            var script = _scriptReader
                .Get()
                .SingleOrDefault(item => item.ResponseId == @event.AggregateId);

            if (script == null)
                return;

            var fieldList = _fieldListReader
                .Get()
                .Single(item => item.ResponseId == @event.FileListId);

            script.FieldLists.Remove(fieldList);

            await _scriptWriter
                .UpsertAsync(script)
                .ConfigureAwait(false);
        }

        #endregion

        /// <summary>
        /// Maps the four aggregate field types one to one onto script field types; any other value
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        private ScriptFieldType ToScriptFieldType(FieldType fieldType)
        {
            return fieldType switch
            {
                FieldType.Text => ScriptFieldType.Text,
                FieldType.Decimal => ScriptFieldType.Decimal,
                FieldType.Integer => ScriptFieldType.Integer,
                FieldType.Timespan => ScriptFieldType.Timespan,
                _ => throw new ArgumentOutOfRangeException(nameof(fieldType), fieldType, null),
            };
        }
    }
}
