/*
 * Adds an uploaded custom script to an experiment as a new composer. The command handler validates
 * the request, stores a pending row that holds a prepared CreateDefaultComposer command, and asks
 * for the current default script to be duplicated under fresh ids. Each later event handler finds
 * that pending row through the event's correlation id and issues the next command in the chain.
 * The chain replaces the duplicate's body while write protection is lifted, saves the composer,
 * adds it to the experiment, creates its script configuration and makes it startable.
 * ComposerCompletedChanged then deletes the row and sends CopyComposerFinish. Other handlers keep
 * two read models current, the default script and the known composers, and while RestoreRunning is
 * set the handlers update read models but issue no commands.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UploadCustomScriptToExperiments;

using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Infrastructure.Queries;

using MediatR;

using Microsoft.Extensions.Logging;

using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateScripts;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Script;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions;

/// <summary>
/// The public HandleAsync starts an upload, and the private HandleAsync overloads registered in the
/// constructor move it forward one event at a time.
/// </summary>
public class UploadCustomScriptToExperimentSaga : SagaBase, IHandleCommand<UploadCustomScriptToExperiment>
{
    private readonly ILogger<UploadCustomScriptToExperimentSaga> _logger;

    private readonly IAggregateRepository _repository;
    private readonly IHandleCommand<DuplicateScript> _duplicateScriptHandler;

    /// <summary>
    /// Holds the script that uploads duplicate; the IsDefaultScriptForComposer handler keeps it at
    /// one row.
    /// </summary>
    private readonly IReadModelReader<UploadCustomScriptToExperimentSagaScript> _scriptReader;
    private readonly IReadModelWriter<UploadCustomScriptToExperimentSagaScript> _scriptWriter;
    /// <summary>
    /// Composer rows keyed by ResponseId, which holds the composer's aggregate id; the rename,
    /// delete and ExperimentComposerAdded handlers use Single and so need the row to exist already.
    /// </summary>
    private readonly IReadModelReader<UploadCustomScriptToExperimentSagaScriptComposer> _scriptComposerReader;
    private readonly IReadModelWriter<UploadCustomScriptToExperimentSagaScriptComposer> _scriptComposerWriter;
    /// <summary>
    /// One pending row per upload, keyed by the command's correlation id and carrying the prepared
    /// CreateDefaultComposer; the ComposerCompletedChanged handler deletes it.
    /// </summary>
    private readonly IReadModelReader<UploadCustomScriptToExperimentEntity> _entityReader;
    private readonly IReadModelWriter<UploadCustomScriptToExperimentEntity> _entityWriter;

    private readonly IHandleCommand<ChangeScriptBody> _changeScriptBodyHandler;
    private readonly IHandleCommand<ExperimentAddComposer> _experimentAddComposerHandler;
    private readonly IHandleCommand<CopyComposerFinish> _copyComposerFinishHandler;
    private readonly IHandleCommand<EnableWriteProtection> _enableWriteHandler;
    private readonly IHandleCommand<DisableWriteProtection> _disableWriteHandler;
    private readonly IHandleCommand<CreateScriptConfiguration> _createScriptConfigurationHandler;
    private readonly IHandleCommand<ChangeComposerStartable> _changeComposerStartableHandler;
    /// <summary>
    /// With a single permit, upload commands run one at a time, so one command's existence check,
    /// default-script read and pending-row write cannot interleave with another's.
    /// </summary>
    private readonly SemaphoreSlim _commandHandler = new SemaphoreSlim(1, 1);

    public UploadCustomScriptToExperimentSaga(
        ICatchupSubscriptionHandler subscription,
        ILogger<UploadCustomScriptToExperimentSaga> logger,
        IMediator mediator,
        IAggregateRepository repository,
        IAggregatePositionRepository<UploadCustomScriptToExperimentSaga> position,
        IHandleCommand<DuplicateScript> duplicateScriptHandler,
        IReadModelReader<UploadCustomScriptToExperimentSagaScript> scriptReader,
        IReadModelWriter<UploadCustomScriptToExperimentSagaScript> scriptWriter,
        IReadModelReader<UploadCustomScriptToExperimentSagaScriptComposer> scriptComposerReader,
        IReadModelWriter<UploadCustomScriptToExperimentSagaScriptComposer> scriptComposerWriter,
        IReadModelReader<UploadCustomScriptToExperimentEntity> entityReader,
        IReadModelWriter<UploadCustomScriptToExperimentEntity> entityWriter,
        IHandleCommand<ChangeScriptBody> changeScriptBodyHandler,
        IHandleCommand<ExperimentAddComposer> experimentAddComposerHandler,
        IHandleCommand<CopyComposerFinish> copyComposerFinishHandler,
        IHandleCommand<EnableWriteProtection> enableWriteHandler,
        IHandleCommand<DisableWriteProtection> disableWriteHandler,
        IHandleCommand<CreateScriptConfiguration> createScriptConfigurationHandler,
        IHandleCommand<ChangeComposerStartable> changeComposerStartableHandler,
        SagaSettings settings)
        : base(
            subscription,
            logger,
            mediator,
            settings)
    {
        _logger = logger;
        _repository = repository;
        _duplicateScriptHandler = duplicateScriptHandler;
        _scriptReader = scriptReader;
        _scriptWriter = scriptWriter;
        _scriptComposerReader = scriptComposerReader;
        _scriptComposerWriter = scriptComposerWriter;
        _entityReader = entityReader;
        _entityWriter = entityWriter;
        _changeScriptBodyHandler = changeScriptBodyHandler;
        _experimentAddComposerHandler = experimentAddComposerHandler;
        _copyComposerFinishHandler = copyComposerFinishHandler;
        _enableWriteHandler = enableWriteHandler;
        _disableWriteHandler = disableWriteHandler;
        _createScriptConfigurationHandler = createScriptConfigurationHandler;
        _changeComposerStartableHandler = changeComposerStartableHandler;

        // Hands the position store to the base class, along with the three aggregate types whose
        // events the handlers below consume.
        this.Register<UploadCustomScriptToExperimentSaga>(position,
            new ProjectionSettings(
                new List<Type>
                {
                    typeof(ExperimentDefinitionAggregate),
                    typeof(ComposerAggregate),
                    typeof(ScriptAggregate)
                },
                typeof(UploadCustomScriptToExperimentSaga)));

        //UploadCustomScriptToExperiment
        subscription.RegisterEventHandler<ExperimentComposerAdded>(HandleAsync);
        subscription.RegisterEventHandler<ComposerCompletedChanged>(HandleAsync);

        // DefaultComposerCreated also writes the composer read model before the restore check, so
        // replays rebuild it.
        subscription.RegisterEventHandler<DefaultComposerCreated>(HandleAsync);
        subscription.RegisterEventHandler<ScriptConfigurationCreated>(HandleAsync);

        //DuplicateScript
        subscription.RegisterEventHandler<DuplicateScriptFinished>(HandleAsync);
        subscription.RegisterEventHandler<WriteProtectionEnabled>(HandleAsync);

        // Unrelated to any single upload; it only tracks which script is the current default.
        subscription.RegisterEventHandler<IsDefaultScriptForComposer>(HandleAsync);

        // These three maintain the composer read model, together with DefaultComposerCreated and
        // ExperimentComposerAdded.
        subscription.RegisterEventHandler<StandardComposerCreated>(HandleAsync);
        subscription.RegisterEventHandler<ComposerRenamed>(HandleAsync);

        subscription.RegisterEventHandler<ComposerDeleted>(HandleAsync);
    }

    public async Task<CommandResult> HandleAsync(UploadCustomScriptToExperiment command)
    {
        try
        {
            // Everything after this point runs under the permit, and the finally block returns it
            // on every exit path, including the early validation returns.
            await _commandHandler.WaitAsync().ConfigureAwait(false);

            _logger.LogTrace("Executing {@Command}", command);

            // Errors already on the command stop it before the repository is touched; entries of
            // any other severity let it continue.
            if (command.ValidationResult.Any(item => item.Severity == ValidationErrorEnumeration.Error))
            {
                return command.ToUnsuccessfulCommandResult(_logger);
            }

            // This checks a ComposerAggregate under the composer id (ComposerId), not under the
            // experiment id.
            var composerExists = await _repository.ExistsAsync<ComposerAggregate>(command.ComposerId).ConfigureAwait(false);
            if (composerExists)
            {
                // The new error is appended to the existing results, so earlier warnings are kept
                // in the unsuccessful result.
                command.ValidationResult = command.ValidationResult.Append(
                    new ValidationResult
                    {
                        ErrorCode = $"{nameof(UploadCustomScriptToExperimentSaga)}_1",
                        Severity = ValidationErrorEnumeration.Error,
                        ErrorMessage = $"Composer with Id {command.ComposerId} already exists",
                    }).ToArray();

                return command.ToUnsuccessfulCommandResult(_logger);
            }

            // SingleOrDefault throws if the store holds more than one row, and it returns null if
            // no default script has been recorded yet, which is the case handled next.
            var defaultScript = _scriptReader.Get().SingleOrDefault();

            if (defaultScript == null)
            {
                command.ValidationResult = command.ValidationResult.Append(
                    new ValidationResult
                    {
                        ErrorCode = $"{nameof(UploadCustomScriptToExperimentSaga)}_2",
                        Severity = ValidationErrorEnumeration.Error,
                        PropertyName = "DefaultScript",
                        ErrorMessage = $"No Default Script found.",
                    }).ToArray();

                return command.ToUnsuccessfulCommandResult(_logger);
            }
            // Generated once here so the duplicate, the later body change and the composer
            // creation all point to the same script and graph column.
            var duplicateScriptId = Guid.NewGuid();
            var duplicateGraphColumnId = Guid.NewGuid();

            // Carries the uploaded body and hash; the DuplicateScriptFinished handler writes them
            // into the duplicated script.
            var attachScript = new AttachCustomComposerScript
            {
                Name = "Composer Script",
                Description = $"Custom Script",
                Body = command.Body,
                Hash = command.Hash,
                ScriptId = duplicateScriptId,
                GraphColumnId = duplicateGraphColumnId
            };

            // Built now but not run; it is stored in the pending row and only saved by the
            // WriteProtectionEnabled handler. The composer takes the command's ComposerId and
            // belongs to the experiment given by the command's AggregateId.
            var createDefaultComposer = new CreateDefaultComposer
            {
                AggregateId = command.ComposerId,
                CorrelationId = command.CorrelationId,
                VersionNumber = -1,
                Name = command.Name,
                Description = command.Description,
                CellGroupId = command.CellGroupId,
                ExperimentId = command.AggregateId,
                IsExperimentComposer = true,
                Script = attachScript
            };

            // Written before DuplicateScript is sent, so the row already exists when
            // DuplicateScriptFinished comes back with this correlation id.
            await _entityWriter.UpsertAsync(new UploadCustomScriptToExperimentEntity(command.CorrelationId, 0, createDefaultComposer, command.GraphColumnTemplateId, Guid.NewGuid())).ConfigureAwait(false);

            // The default script's aggregate is the source of the copy; the copy gets
            // duplicateScriptId and the custom script type and is tied to the new composer id.
            var result = await _duplicateScriptHandler.HandleAsync(new DuplicateScript
            {
                AggregateId = defaultScript.ResponseId,
                CorrelationId = command.CorrelationId,
                DuplicateGraphColumnId = duplicateGraphColumnId,
                DuplicateScriptId = duplicateScriptId,
                DuplicateScriptType = SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Script.ScriptTypeEnum.CustomScript,
                ComposerId = command.ComposerId,
                IgnoreConcurrency = true
            }).ConfigureAwait(false);

            // A failed duplicate returns its own result; the pending row written above stays in
            // the store.
            if (!result.IsSuccessful)
                return result;

            // Success here only means the chain has started; the composer itself is created later
            // by the event handlers.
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

    #region Sagas

    /// <summary>
    /// First step after duplication: lifts write protection on the new script, writes the uploaded
    /// body and hash, and then protects the script again.
    /// </summary>
    private async Task HandleAsync(DuplicateScriptFinished @event)
    {
        // During a restore, replayed events must not send commands again.
        if (RestoreRunning)
        {
            return;
        }

        // Events that belong to no pending upload find no row and are ignored.
        var entity = _entityReader.Get().SingleOrDefault(item => item.ResponseId == @event.CorrelationId);
        if (entity == null)
        {
            return;
        }

        var createComposerCommand = entity.CreateDefaultComposer;
        var attachCustomComposerScript = createComposerCommand.Script;

        // The version this returns is passed to ChangeScriptBody.
        var disableWriteProtection = await _disableWriteHandler.HandleAsync(new DisableWriteProtection
        {
            AggregateId = attachCustomComposerScript.ScriptId,
            CorrelationId = entity.ResponseId,
            VersionNumber = @event.VersionNumber,
        }).ConfigureAwait(false);

        _logger.LogInformation("Change Script Body. ScriptId : {ScriptId}, ComposerId: {ComposerId}",
            attachCustomComposerScript.ScriptId, createComposerCommand.AggregateId);

        // Stores the uploaded body and hash, taken from the pending row, on the duplicated script
        // and not on the default script.
        var changeScriptBodyResult = await _changeScriptBodyHandler.HandleAsync(new ChangeScriptBody
        {
            AggregateId = attachCustomComposerScript.ScriptId,
            CorrelationId = entity.ResponseId,
            IgnoreConcurrency = true,
            Body = attachCustomComposerScript.Body,
            Hash = attachCustomComposerScript.Hash,
            VersionNumber = disableWriteProtection.VersionNumber
        }).ConfigureAwait(false);

        // A failure throws out of the handler, so the chain does not move on to re-enabling
        // protection.
        if (!changeScriptBodyResult.IsSuccessful)
            throw changeScriptBodyResult.ToException("ChangeScriptBody");

        // Uses the row's WriteProtectionCorrelationId instead of ResponseId, so the
        // WriteProtectionEnabled handler finds the row through that field.
        var enableWriteProtection = await _enableWriteHandler.HandleAsync(new EnableWriteProtection
        {
            AggregateId = attachCustomComposerScript.ScriptId,
            CorrelationId = entity.WriteProtectionCorrelationId,
            VersionNumber = changeScriptBodyResult.VersionNumber
        }).ConfigureAwait(false);

        if (!enableWriteProtection.IsSuccessful)
            throw enableWriteProtection.ToException("EnableWriteProtection");
    }

    /// <summary>
    /// Runs once the new script is protected again: it builds a ComposerAggregate from the stored
    /// CreateDefaultComposer and saves it.
    /// </summary>
    private async Task HandleAsync(WriteProtectionEnabled @event)
    {
        if (RestoreRunning)
        {
            return;
        }

        // Matches on WriteProtectionCorrelationId, the id that the DuplicateScriptFinished handler
        // sent with EnableWriteProtection.
        var entity = _entityReader.Get().SingleOrDefault(item => item.WriteProtectionCorrelationId == @event.CorrelationId);
        if (entity == null)
        {
            return;
        }
        var createComposerCommand = entity.CreateDefaultComposer;
        var attachCustomComposerScript = createComposerCommand.Script;

        _logger.LogInformation("Create new DefaultComposer. ComposerId: {ComposerId}, ScriptId : {ScriptId}",
            createComposerCommand.AggregateId, attachCustomComposerScript.ScriptId);

        // The aggregate is built straight from the command saved in the pending row; any failure
        // in the save result is turned into an exception below.
        var result = (await new ComposerAggregate(createComposerCommand, _logger).SaveAsync(_repository).ConfigureAwait(false)).ToCommandResult();

        if (!result.IsSuccessful)
            throw result.ToException("CreateDefaultComposer");
    }

    /// <summary>
    /// Records the new composer and then adds it to the experiment, marked complete and as a
    /// custom-script composer.
    /// </summary>
    private async Task HandleAsync(DefaultComposerCreated @event)
    {
        // Written before the restore check, so replaying events rebuilds the composer read model
        // even though no commands are sent.
        await _scriptComposerWriter.UpsertAsync(new UploadCustomScriptToExperimentSagaScriptComposer(@event.AggregateId, 0, @event.Name, @event.ExperimentId, @event.CellGroupId, @event.IsExperimentComposer)).ConfigureAwait(false);

        if (RestoreRunning)
        {
            return;
        }

        var entity = _entityReader.Get().SingleOrDefault(item => item.ResponseId == @event.CorrelationId);
        if (entity == null)
        {
            return;
        }

        var createComposerCommand = entity.CreateDefaultComposer;
        var attachCustomComposerScript = createComposerCommand.Script;

        _logger.LogInformation("Adding Composer to Experiment {ExperimentId}, CellGroup {CellGroupId}, ComposerId: {ComposerId}, ScriptId: {ScriptId}",
            createComposerCommand.ExperimentId, createComposerCommand.CellGroupId, createComposerCommand.AggregateId, attachCustomComposerScript.ScriptId);

        // Links the experiment and cell group to the composer, the duplicated script and its graph
        // column, and adds the graph column template kept in the pending row.
        var experimentAddComposer = new ExperimentAddComposer
        {
            IsComposerComplete = true,
            AggregateId = createComposerCommand.ExperimentId,
            CellGroupId = createComposerCommand.CellGroupId,
            ScriptId = attachCustomComposerScript.ScriptId,
            ComposerId = createComposerCommand.AggregateId,
            GraphColumnId = attachCustomComposerScript.GraphColumnId,
            GraphColumnTemplateId = entity.GraphColumnTemplateId,
            ComposerName = createComposerCommand.Name,
            ComposerDescription = createComposerCommand.Description,
            IgnoreConcurrency = true, // because it was created in the experiment,
            CorrelationId = entity.ResponseId,
            IsProgressPossible = true,
            ScriptType = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.ScriptTypeEnum.CustomScript
        };
        var experimentAddScriptResult = await _experimentAddComposerHandler.HandleAsync(experimentAddComposer).ConfigureAwait(false);

        if (!experimentAddScriptResult.IsSuccessful)
            throw experimentAddScriptResult.ToException("ExperimentAddComposer");
    }

    /// <summary>
    /// Updates the stored composer name and then creates the composer's script configuration from
    /// the uploaded body.
    /// </summary>
    private async Task HandleAsync(ExperimentComposerAdded @event)
    {
        // Single throws unless DefaultComposerCreated or StandardComposerCreated already recorded
        // this composer; the experiment's name for it replaces the stored name.
        var script = _scriptComposerReader.Get().Single(item => item.ResponseId == @event.ComposerId);
        script.Name = @event.ComposerName;
        await _scriptComposerWriter.UpsertAsync(script).ConfigureAwait(false);

        if (RestoreRunning)
        {
            return;
        }

        var entity = _entityReader.Get().SingleOrDefault(item => item.ResponseId == @event.CorrelationId);
        if (entity == null)
        {
            return;
        }
        var createComposerCommand = entity.CreateDefaultComposer;
        // No configuration object is passed; the configuration gets the custom script body from
        // the pending command instead.
        var createScriptConfiguration = await _createScriptConfigurationHandler.HandleAsync(new CreateScriptConfiguration
        {
            AggregateId = createComposerCommand.AggregateId,
            CorrelationId = entity.ResponseId,
            IgnoreConcurrency = true,
            ExperimentId = createComposerCommand.ExperimentId,
            CellGroupId = createComposerCommand.CellGroupId,
            IsExperimentComposer = createComposerCommand.IsExperimentComposer,
            IsProgressPossible = @event.IsProgressPossible,
            ScriptType = SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer.ScriptTypeEnum.CustomScript,
            ScriptConfiguration = null,
            CustomScriptBody = createComposerCommand.Script.Body
        }).ConfigureAwait(false);

        if (!createScriptConfiguration.IsSuccessful)
            throw createScriptConfiguration.ToException("CreateScriptConfiguration");
    }

    /// <summary>
    /// After the configuration exists, marks the composer startable for its experiment and cell
    /// group.
    /// </summary>
    private async Task HandleAsync(ScriptConfigurationCreated @event)
    {
        if (RestoreRunning)
        {
            return;
        }

        var entity = _entityReader.Get().SingleOrDefault(item => item.ResponseId == @event.CorrelationId);
        if (entity == null)
        {
            return;
        }

        var createComposerCommand = entity.CreateDefaultComposer;

        var changeComposerStartable = await _changeComposerStartableHandler.HandleAsync(new ChangeComposerStartable
        {
            AggregateId = createComposerCommand.AggregateId,
            CorrelationId = entity.ResponseId,
            IgnoreConcurrency = true,
            ExperimentId = createComposerCommand.ExperimentId,
            CellGroupId = createComposerCommand.CellGroupId,
            IsExperimentComposer = createComposerCommand.IsExperimentComposer,
            IsStartable = true
        }).ConfigureAwait(false);

        if (!changeComposerStartable.IsSuccessful)
            throw changeComposerStartable.ToException("ChangeComposerStartable");
    }

    /// <summary>
    /// Ends an upload: deletes its pending row and reports the copy as finished.
    /// </summary>
    private async Task HandleAsync(ComposerCompletedChanged @event)
    {
        if (RestoreRunning)
        {
            return;
        }
        var entity = _entityReader.Get().SingleOrDefault(item => item.ResponseId == @event.CorrelationId);
        if (entity == null)
        {
            return;
        }

        // The row is deleted before CopyComposerFinish is sent, so a repeated event with the same
        // correlation id finds no row and returns.
        await _entityWriter.DeleteAsync(entity).ConfigureAwait(false);

        await _copyComposerFinishHandler.HandleAsync(new CopyComposerFinish
        {
            IgnoreConcurrency = true,
            AggregateId = entity.CreateDefaultComposer.AggregateId,
            CorrelationId = entity.ResponseId
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Clearing the store before the upsert keeps one row: if script A was the default and B's
    /// event arrives, only B remains for the next upload.
    /// </summary>
    private async Task HandleAsync(IsDefaultScriptForComposer @event)
    {
        await _scriptWriter.DeleteAllAsync().ConfigureAwait(false);
        await _scriptWriter.UpsertAsync(new UploadCustomScriptToExperimentSagaScript(@event.AggregateId, 0)).ConfigureAwait(false);
    }

    /// <summary>
    /// Standard composers enter the same read model as default ones, so later renames and deletions
    /// find them too.
    /// </summary>
    private async Task HandleAsync(StandardComposerCreated @event)
    {
        await _scriptComposerWriter.UpsertAsync(new UploadCustomScriptToExperimentSagaScriptComposer(@event.AggregateId, 0, @event.Name, @event.ExperimentId, @event.CellGroupId, @event.IsExperimentComposer)).ConfigureAwait(false);
    }

    private async Task HandleAsync(ComposerRenamed @event)
    {
        // Single throws if the composer was never recorded by a creation event.
        var composer = _scriptComposerReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        composer.Name = @event.Name;
        await _scriptComposerWriter.UpsertAsync(composer).ConfigureAwait(false);
    }

    private async Task HandleAsync(ComposerDeleted @event)
    {
        // Removes the row so the read model holds only composers that still exist; Single throws
        // if no row matches.
        var composer = _scriptComposerReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        await _scriptComposerWriter.DeleteAsync(composer).ConfigureAwait(false);
    }

    #endregion
}
