/*
 * Turns an uploaded script body into a new composer through a chain of commands and events. The
 * command handler checks the request and stores a saga row holding a prepared
 * CreateDefaultComposer command. It then duplicates the current default script. Event handlers
 * move the row forward in order: the copy is unlocked, given the uploaded body and hash, and
 * locked again; then the composer is saved, given a custom script configuration and made
 * startable; finally the row is deleted and CopyComposerFinish is sent. Each step finds its row by
 * the event's correlation id, and no commands are sent while RestoreRunning is set. Two small read
 * models are kept alongside: the current default script and the known composers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Script;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateScripts;
using MediatR;
using Microsoft.Extensions.Logging;
using ComposerScriptTypeEnum = SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer.ScriptTypeEnum;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UploadCustomScripts
{
    public class UploadCustomScriptSaga : SagaBase,
        IHandleCommand<UploadCustomScript>
    {
        private readonly IAggregateRepository _repository;
        /// <summary>
        /// Saga rows keyed by the upload command's correlation id, one per upload in progress. A
        /// row lives from the command until the ComposerStartableChanged handler deletes it.
        /// </summary>
        private readonly IReadModelReader<UploadCustomScriptSagaEntity> _entityReader;
        private readonly IReadModelWriter<UploadCustomScriptSagaEntity> _entityWriter;
        /// <summary>
        /// Composer names and experiment flags, maintained by the composer created, renamed and
        /// deleted handlers; UploadCustomScriptValidator reads the same row type.
        /// </summary>
        private readonly IReadModelReader<UploadCustomScriptSagaScriptComposer> _scriptComposerReader;
        private readonly IReadModelWriter<UploadCustomScriptSagaScriptComposer> _scriptComposerWriter;
        /// <summary>
        /// Holds at most one row, the current default script; its ResponseId is the script that
        /// each upload duplicates.
        /// </summary>
        private readonly IReadModelReader<UploadCustomScriptSagaScript> _scriptReader;
        private readonly IReadModelWriter<UploadCustomScriptSagaScript> _scriptWriter;

        private readonly IHandleCommand<DuplicateScript> _duplicateScriptHandler;
        private readonly IHandleCommand<ChangeScriptBody> _changeScriptBodyHandler;
        private readonly IHandleCommand<EnableWriteProtection> _enableWriteHandler;
        private readonly IHandleCommand<DisableWriteProtection> _disableWriteHandler;

        private readonly IHandleCommand<CreateScriptConfiguration> _createScriptConfigurationHandler;
        private readonly IHandleCommand<ChangeComposerStartable> _changeComposerStartableHandler;
        private readonly IHandleCommand<CopyComposerFinish> _copyComposerFinishHandler;
        private readonly ILogger<UploadCustomScriptSaga> _logger;
        /// <summary>
        /// A single permit, so only one upload command runs at a time and its existence check and
        /// saga write are not interleaved with another upload's.
        /// </summary>
        private readonly SemaphoreSlim _commandHandler = new SemaphoreSlim(1, 1);

        public UploadCustomScriptSaga(ICatchupSubscriptionHandler subscription,
            IAggregateRepository repository,
            IReadModelReader<UploadCustomScriptSagaEntity> entityReader, IReadModelWriter<UploadCustomScriptSagaEntity> entityWriter,
            IReadModelReader<UploadCustomScriptSagaScriptComposer> scriptComposerReader, IReadModelWriter<UploadCustomScriptSagaScriptComposer> scriptComposerWriter,
            IReadModelReader<UploadCustomScriptSagaScript> scriptReader, IReadModelWriter<UploadCustomScriptSagaScript> scriptWriter,
            IAggregatePositionRepository<UploadCustomScriptSaga> position,
            IHandleCommand<DuplicateScript> duplicateScriptHandler, IHandleCommand<ChangeScriptBody> changeScriptBodyHandler, IHandleCommand<EnableWriteProtection> enableWriteHandler, IHandleCommand<DisableWriteProtection> disableWriteHandler,
            IHandleCommand<CreateScriptConfiguration> createScriptConfigurationHandler,
            IHandleCommand<ChangeComposerStartable> changeComposerStartableHandler,
            IHandleCommand<CopyComposerFinish> copyComposerFinishHandler, ILogger<UploadCustomScriptSaga> logger,
            IMediator mediator, SagaSettings settings) : base(subscription, logger, mediator, settings)
        {
            _repository = repository;
            _entityReader = entityReader;
            _entityWriter = entityWriter;
            _scriptComposerReader = scriptComposerReader;
            _scriptComposerWriter = scriptComposerWriter;
            _scriptReader = scriptReader;
            _scriptWriter = scriptWriter;

            _duplicateScriptHandler = duplicateScriptHandler;
            _changeScriptBodyHandler = changeScriptBodyHandler;
            _enableWriteHandler = enableWriteHandler;
            _disableWriteHandler = disableWriteHandler;

            _createScriptConfigurationHandler = createScriptConfigurationHandler;
            _changeComposerStartableHandler = changeComposerStartableHandler;
            _copyComposerFinishHandler = copyComposerFinishHandler;
            _logger = logger;

            // Registers the position store and the two aggregate types, scripts and composers,
            // whose events drive this saga.
            Register(position, new ProjectionSettings(new List<Type>
            {
                typeof(ScriptAggregate),
                typeof(ComposerAggregate)
            }, typeof(UploadCustomScriptSaga)));

            // Each registration binds one private overload below; the C# overload is chosen by the
            // event type.
            subscription.RegisterEventHandler<DuplicateScriptFinished>(HandleAsync);

            subscription.RegisterEventHandler<WriteProtectionEnabled>(HandleAsync);

            subscription.RegisterEventHandler<DefaultComposerCreated>(HandleAsync);
            subscription.RegisterEventHandler<ScriptConfigurationCreated>(HandleAsync);
            subscription.RegisterEventHandler<ComposerStartableChanged>(HandleAsync);
            subscription.RegisterEventHandler<IsDefaultScriptForComposer>(HandleAsync);

            subscription.RegisterEventHandler<StandardComposerCreated>(HandleAsync);
            subscription.RegisterEventHandler<ComposerRenamed>(HandleAsync);
            subscription.RegisterEventHandler<ComposerDeleted>(HandleAsync);
        }


        #region Execute_Command

        /// <summary>
        /// Only starts the workflow: the composer does not exist yet when this returns
        /// successfully, it is saved later by the WriteProtectionEnabled handler.
        /// </summary>
        public async Task<CommandResult> HandleAsync(UploadCustomScript command)
        {
            try
            {
                await _commandHandler.WaitAsync().ConfigureAwait(false);

                _logger.LogTrace("Executing {@Command}", command);

                // Errors already found by the validator end the command before any state is read
                // or written.
                if (command.ValidationResult.Any(item => item.Severity == ValidationErrorEnumeration.Error))
                    return command.ToUnsuccessfulCommandResult(_logger);

                // Rejects an AggregateId that is already used by a composer, since the composer is
                // later created under exactly this id.
                if (await _repository.ExistsAsync<ComposerAggregate>(command.AggregateId).ConfigureAwait(false))
                {
                    command.ValidationResult = command.ValidationResult.Append(new ValidationResult
                    {
                        ErrorCode = "UploadCustomScriptSaga_1",
                        Severity = ValidationErrorEnumeration.Error,
                        ErrorMessage = $"Composer with Id {command.AggregateId} already exists"
                    });

                    return command.ToUnsuccessfulCommandResult(_logger);
                }


                // SingleOrDefault throws if the store holds more than one row, which is why the
                // IsDefaultScriptForComposer handler clears it before each write.
                var defaultScript = _scriptReader.Get().SingleOrDefault();

                if (defaultScript == null)
                {
                    command.ValidationResult = command.ValidationResult.Append(new ValidationResult
                    {
                        ErrorCode = "UploadCustomScriptSaga_2",
                        Severity = ValidationErrorEnumeration.Error,
                        PropertyName = "DefaultScript",
                        ErrorMessage = "No Default Script found."
                    });

                    return command.ToUnsuccessfulCommandResult(_logger);
                }


                // Both ids are chosen here and travel in two places: in the DuplicateScript
                // command and in the stored CreateDefaultComposer. That lets later handlers
                // address the copy without any further lookup.
                var duplicateScriptId = Guid.NewGuid();
                var duplicateGraphColumnId = Guid.NewGuid();

                var attachCustomScript = new AttachCustomComposerScript
                {
                    Name = "Composer Script",
                    Description = "Custom Script",
                    Body = command.Body,
                    Hash = command.Hash,

                    ScriptId = duplicateScriptId,
                    GraphColumnId = duplicateGraphColumnId
                };

                // Built now but not executed; it is kept in the saga row and only turned into a
                // composer aggregate after the duplicated script is locked again.
                var createDefaultComposer = new CreateDefaultComposer
                {
                    //standard
                    AggregateId = command.AggregateId,
                    CorrelationId = command.CorrelationId,
                    VersionNumber = -1,
                    Name = command.Name,
                    Description = command.Description,
                    CellGroupId = Guid.Empty,
                    ExperimentId = Guid.Empty,
                    IsExperimentComposer = false,

                    //script
                    Script = attachCustomScript
                };


                // The row is written before DuplicateScript is sent so that the
                // DuplicateScriptFinished handler can find it. The fresh
                // WriteProtectionCorrelationId marks this upload's relock step.
                await _entityWriter.UpsertAsync(new UploadCustomScriptSagaEntity(command.CorrelationId, 0, createDefaultComposer, Guid.NewGuid())).ConfigureAwait(false);

                // IgnoreConcurrency is set because no version of the default script is known here.
                var result = await _duplicateScriptHandler.HandleAsync(new DuplicateScript
                {
                    AggregateId = defaultScript.ResponseId,
                    CorrelationId = command.CorrelationId,
                    IgnoreConcurrency = true,

                    DuplicateGraphColumnId = duplicateGraphColumnId,
                    DuplicateScriptId = duplicateScriptId,
                    DuplicateScriptType = ScriptTypeEnum.CustomScript,

                    ComposerId = command.AggregateId
                }).ConfigureAwait(false);

                if (!result.IsSuccessful)
                    return result;

                return new CommandResult
                {
                    AggregateId = command.AggregateId,
                    IsSuccessful = true
                };
            }
            finally
            {
                _commandHandler.Release();
            }
        }

        #endregion

        #region Event_Handling_DuplicateScript

        /// <summary>
        /// Step two: unlock the duplicated script, replace its body with the uploaded one, then
        /// lock it again.
        /// </summary>
        private async Task HandleAsync(DuplicateScriptFinished @event)
        {
            // During a restore, events only rebuild read models; sending commands would run the
            // workflow again.
            if (RestoreRunning)
                return;


            // Rows are matched on the correlation id, so events from unrelated duplications find
            // no row and are ignored.
            var saga = _entityReader.Get().SingleOrDefault(item => item.ResponseId == @event.CorrelationId);

            if (saga == null)
                return;


            var duplicateScriptId = saga.CreateDefaultComposer.Script.ScriptId;
            var body = saga.CreateDefaultComposer.Script.Body;
            var hash = saga.CreateDefaultComposer.Script.Hash;

            // Starts the version chain from the event's version: disable returns a version for
            // ChangeScriptBody, and its result supplies the version for EnableWriteProtection.
            var disableResult = await _disableWriteHandler.HandleAsync(new DisableWriteProtection
            {
                AggregateId = duplicateScriptId,
                CorrelationId = saga.ResponseId,
                VersionNumber = @event.VersionNumber
            }).ConfigureAwait(false);


            _logger.LogInformation("Change Script Body. ScriptId : {ScriptId}", duplicateScriptId);

            var result = await _changeScriptBodyHandler.HandleAsync(new ChangeScriptBody
            {
                AggregateId = duplicateScriptId,
                CorrelationId = saga.ResponseId,
                VersionNumber = disableResult.VersionNumber,

                Body = body,
                Hash = hash
            }).ConfigureAwait(false);

            if (!result.IsSuccessful)
                throw result.ToException("ChangeScriptBody");

            
            // Uses WriteProtectionCorrelationId rather than the saga id, so only the
            // WriteProtectionEnabled raised by this relock triggers composer creation.
            var enableResult = await _enableWriteHandler.HandleAsync(new EnableWriteProtection
            {
                AggregateId = duplicateScriptId,
                CorrelationId = saga.WriteProtectionCorrelationId,

                VersionNumber = result.VersionNumber
            }).ConfigureAwait(false);

            if (!enableResult.IsSuccessful)
                throw enableResult.ToException("EnableWriteProtection");
        }

        #endregion

        #region Event_Handling_WriteProtection

        /// <summary>
        /// Step three: save the composer once the duplicated script holding the uploaded body is
        /// locked again.
        /// </summary>
        private async Task HandleAsync(WriteProtectionEnabled @event)
        {
            if (RestoreRunning)
                return;


            // Looked up by the dedicated relock correlation id, not ResponseId.
            var saga = _entityReader.Get().SingleOrDefault(item => item.WriteProtectionCorrelationId == @event.CorrelationId);

            if (saga == null)
                return;


            var duplicateScriptId = saga.CreateDefaultComposer.Script.ScriptId;

            var composerId = saga.CreateDefaultComposer.AggregateId;
            // The aggregate is built directly from the CreateDefaultComposer stored by the command
            // handler, including the attached script with the ids chosen there.
            var composer = new ComposerAggregate(saga.CreateDefaultComposer, _logger);

            _logger.LogInformation("Create new Composer, Id: {ComposerId}. ScriptId : {ScriptId}", composerId, duplicateScriptId);

            var result = (await composer.SaveAsync(_repository).ConfigureAwait(false)).ToCommandResult();

            if (!result.IsSuccessful)
                throw result.ToException("CreateDefaultComposer");
        }

        #endregion

        #region Event_Handling_CreateComposer

        /// <summary>
        /// Step four: besides feeding the composer read model, gives the new composer a custom
        /// script configuration carrying the uploaded body.
        /// </summary>
        private async Task HandleAsync(DefaultComposerCreated @event)
        {
            // Runs before the RestoreRunning check so the composer read model is rebuilt during a
            // restore too.
            await _scriptComposerWriter.UpsertAsync(new UploadCustomScriptSagaScriptComposer(@event.AggregateId, 0, @event.Name, @event.IsExperimentComposer)).ConfigureAwait(false);

            if (RestoreRunning)
                return;


            var saga = _entityReader.Get().SingleOrDefault(item => item.ResponseId == @event.CorrelationId);

            if (saga == null)
                return;


            var createDefaultComposer = saga.CreateDefaultComposer;

            var createScriptConfigurationResult = await _createScriptConfigurationHandler.HandleAsync(new CreateScriptConfiguration
            {
                AggregateId = createDefaultComposer.AggregateId,
                CorrelationId = saga.ResponseId,
                IgnoreConcurrency = true,

                ExperimentId = createDefaultComposer.ExperimentId,
                CellGroupId = createDefaultComposer.CellGroupId,
                IsExperimentComposer = createDefaultComposer.IsExperimentComposer,

                IsProgressPossible = true,
                ScriptType = ComposerScriptTypeEnum.CustomScript,
                ScriptConfiguration = null,
                CustomScriptBody = createDefaultComposer.Script.Body
            }).ConfigureAwait(false);

            if (!createScriptConfigurationResult.IsSuccessful)
                throw createScriptConfigurationResult.ToException("CreateScriptConfiguration");
        }

        /// <summary>
        /// Step five: mark the configured composer as startable.
        /// </summary>
        private async Task HandleAsync(ScriptConfigurationCreated @event)
        {
            if (RestoreRunning)
                return;


            var saga = _entityReader.Get().SingleOrDefault(item => item.ResponseId == @event.CorrelationId);

            if (saga == null)
                return;


            var createDefaultComposer = saga.CreateDefaultComposer;

            var changeComposerStartableResult = await _changeComposerStartableHandler.HandleAsync(new ChangeComposerStartable
            {
                AggregateId = createDefaultComposer.AggregateId,
                CorrelationId = saga.ResponseId,
                IgnoreConcurrency = true,

                ExperimentId = createDefaultComposer.ExperimentId,
                CellGroupId = createDefaultComposer.CellGroupId,
                IsExperimentComposer = createDefaultComposer.IsExperimentComposer,

                IsStartable = true
            }).ConfigureAwait(false);

            if (!changeComposerStartableResult.IsSuccessful)
                throw changeComposerStartableResult.ToException("ChangeComposerStartable");
        }

        /// <summary>
        /// Last step: remove the saga row and report the composer as finished.
        /// </summary>
        private async Task HandleAsync(ComposerStartableChanged @event)
        {
            if (RestoreRunning)
                return;


            var saga = _entityReader.Get().SingleOrDefault(item => item.ResponseId == @event.CorrelationId);

            if (saga == null)
                return;


            // Deleting first means a repeated ComposerStartableChanged with the same correlation
            // id finds no row and sends nothing.
            await _entityWriter.DeleteAsync(saga).ConfigureAwait(false);

            await _copyComposerFinishHandler.HandleAsync(new CopyComposerFinish
            {
                IgnoreConcurrency = true,

                AggregateId = saga.CreateDefaultComposer.AggregateId,
                CorrelationId = saga.ResponseId
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Keeps the default-script read model at one row: whichever script is reported last
        /// becomes the one duplicated by later uploads.
        /// </summary>
        private async Task HandleAsync(IsDefaultScriptForComposer @event)
        {
            //upsert DefaultScript read model 
            await _scriptWriter.DeleteAllAsync().ConfigureAwait(false);

            await _scriptWriter.UpsertAsync(new UploadCustomScriptSagaScript(@event.AggregateId, 0)).ConfigureAwait(false);
        }

        #endregion

        #region Event_Handling_CreatedComposer

        /// <summary>
        /// Standard composers are recorded too, so the composer read model covers every composer
        /// that was created.
        /// </summary>
        private async Task HandleAsync(StandardComposerCreated @event)
        {
            await _scriptComposerWriter.UpsertAsync(new UploadCustomScriptSagaScriptComposer(@event.AggregateId, 0, @event.Name, @event.IsExperimentComposer)).ConfigureAwait(false);
        }
        /// <summary>
        /// Single throws when no row or several rows match, so a rename for a composer missing from
        /// the read model fails the handler.
        /// </summary>
        private async Task HandleAsync(ComposerRenamed @event)
        {
            var item = _scriptComposerReader.Get().Single(item => item.ResponseId == @event.AggregateId);

            item.Name = @event.Name;

            await _scriptComposerWriter.UpsertAsync(item).ConfigureAwait(false);
        }


        /// <summary>
        /// Single also throws here when no row or several rows match the deleted composer.
        /// </summary>
        private async Task HandleAsync(ComposerDeleted @event)
        {
            var composer = _scriptComposerReader.Get().Single(item => item.ResponseId == @event.AggregateId);

            await _scriptComposerWriter.DeleteAsync(composer).ConfigureAwait(false);
        }


        #endregion
    }
}
