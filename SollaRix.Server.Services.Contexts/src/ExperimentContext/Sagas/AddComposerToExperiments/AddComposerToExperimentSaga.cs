/*
 * Adds copies of existing composers to an experiment, one composer at a time, by driving a chain
 * of commands where each command is triggered by the event the previous one produced. The
 * AddComposerToExperiment handler puts the requested composer list into a single-slot channel and
 * then loops. For the first composer in the list, it stores a saga entity with fresh script and
 * graph-column ids, issues DuplicateScript, and waits on the channel again. The event handlers
 * find that entity by correlation id and step through the script body copy, the composer
 * event-stream copy, adding to the experiment, script configuration, startable state and finish.
 * The final step removes the composer from the list and either writes the rest back to the channel
 * or completes it. Other event handlers keep small script and composer read models that the
 * command handler uses to find each source script.
 */
using System.Linq.Expressions;
using System.Threading.Channels;
using Appccelerate.StateMachine;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Script;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Notification;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateScripts;
using FluentValidation;
using MediatR;
using Microsoft.Extensions.Logging;
using ScriptTypeEnum = SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Script.ScriptTypeEnum;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.AddComposerToExperiments;

/// <summary>
/// The command handler and the event handlers share the _channel field and the saga entities, so
/// correct progress depends on only one AddComposerToExperiment command running at a time.
/// </summary>
public class AddComposerToExperimentSaga : SagaBase,
                                           IHandleCommand<AddComposerToExperiment>
{
    /// <summary>
    /// Issued after the composer stream has been copied; the ComposerCopyAsyncFinished event that
    /// follows triggers ExperimentAddComposer.
    /// </summary>
    private readonly IHandleCommand<ComposerCopyAsyncFinish> _composerCopyAsyncFinishHandler;
    /// <summary>
    /// Issues the last command of each composer's chain; its AddComposerToExperimentFinished event
    /// removes that composer from the pending list.
    /// </summary>
    private readonly IHandleCommand<AddComposerToExperimentFinish> _addComposerToExperimentFinishHandler;
    /// <summary>
    /// Initial and maximum count of 1, held for the whole of one command, so a second command waits
    /// instead of replacing _channel while the first is still running.
    /// </summary>
    private readonly SemaphoreSlim                                 _commandHandler = new(1, 1);
    /// <summary>
    /// Saga entities, one per composer being added. Handlers find them through correlation ids, and
    /// all are deleted when the list is exhausted.
    /// </summary>
    private readonly IReadModelReader<AddComposerToExperimentSagaEntity> _entityReader;
    private readonly IReadModelWriter<AddComposerToExperimentSagaEntity> _entityWriter;
    /// <summary>
    /// Adds the copied composer to the experiment definition aggregate, not to the composer
    /// aggregate.
    /// </summary>
    private readonly IHandleCommand<ExperimentAddComposer>         _experimentAddComposerHandler;
    /// <summary>
    /// First command of each composer's chain; it receives the script and graph-column ids
    /// generated in the command handler.
    /// </summary>
    private readonly IHandleCommand<DuplicateScript>               _duplicateScriptHandler;
    /// <summary>
    /// Protection is lifted, the body is written, and re-enabling it continues the chain through
    /// WriteProtectionEnabled.
    /// </summary>
    private readonly IHandleCommand<EnableWriteProtection>         _enableWriteHandler;
    private readonly IHandleCommand<DisableWriteProtection>        _disableWriteHandler;
    private readonly IHandleCommand<ChangeScriptBody>              _changeScriptBodyHandler;
    /// <summary>
    /// Re-creates the script configuration that CopyComposerAsync records from the source stream
    /// instead of copying it.
    /// </summary>
    private readonly IHandleCommand<CreateScriptConfiguration>     _createScriptConfigurationHandler;
    /// <summary>
    /// Re-applies the startable flag that CopyComposerAsync records from the source stream instead
    /// of copying it.
    /// </summary>
    private readonly IHandleCommand<ChangeComposerStartable>       _changeComposerStartableHandler;
    /// <summary>
    /// Holds at most one pending composer list. Handlers write the remaining list here to wake the
    /// command loop, and completing it ends that loop. It is reassigned for each command, so it is
    /// not readonly.
    /// </summary>
    private          Channel<IList<AddComposerToExperimentEntity>> _channel;
    private readonly ILogger<AddComposerToExperimentSaga> _logger;
    /// <summary>
    /// Used only to copy a composer's event stream in CopyComposerAsync.
    /// </summary>
    private readonly IAggregateRepository _repository;
    /// <summary>
    /// Script read model keyed by ResponseId with type, body and hash, maintained by the
    /// ScriptCreated, ScriptBodyChanged and ScriptDeleted handlers.
    /// </summary>
    private readonly IReadModelReader<AddComposerToExperimentSagaScript> _scriptReader;
    private readonly IReadModelWriter<AddComposerToExperimentSagaScript> _scriptWriter;
    /// <summary>
    /// Composer read model keyed by ResponseId with name, experiment, cell group and script id,
    /// maintained by the composer creation, rename and delete handlers and by
    /// ExperimentComposerAdded.
    /// </summary>
    private readonly IReadModelReader<AddComposerToExperimentSagaScriptComposer> _scriptComposerReader;
    private readonly IReadModelWriter<AddComposerToExperimentSagaScriptComposer> _scriptComposerWriter;

    /// <summary>
    /// Stores the dependencies, registers the saga's position and projection settings, and wires
    /// each event type to its private HandleAsync overload.
    /// </summary>
    public AddComposerToExperimentSaga(ICatchupSubscriptionHandler subscription,
                                       ILogger<AddComposerToExperimentSaga> logger,
                                       IAggregateRepository repository,
                                       IAggregatePositionRepository<AddComposerToExperimentSaga> position,
                                       IMediator mediator,
                                       IReadModelReader<AddComposerToExperimentSagaScript> scriptReader,
                                       IReadModelWriter<AddComposerToExperimentSagaScript> scriptWriter,
                                       IReadModelReader<AddComposerToExperimentSagaScriptComposer> scriptComposerReader,
                                       IReadModelWriter<AddComposerToExperimentSagaScriptComposer> scriptComposerWriter,
                                       IReadModelReader<AddComposerToExperimentSagaEntity> entityReader,
                                       IReadModelWriter<AddComposerToExperimentSagaEntity> entityWriter,
                                       IHandleCommand<AddComposerToExperimentFinish> addComposerToExperimentFinishHandler,
                                       IHandleCommand<ExperimentAddComposer> experimentAddComposerHandler,
                                       IHandleCommand<DuplicateScript> duplicateScriptHandler,
                                       IHandleCommand<EnableWriteProtection> enableWriteHandler,
                                       IHandleCommand<DisableWriteProtection> disableWriteHandler,
                                       IHandleCommand<ChangeScriptBody> changeScriptBodyHandler,
                                       IHandleCommand<CreateScriptConfiguration> createScriptConfigurationHandler,
                                       IHandleCommand<ChangeComposerStartable> changeComposerStartableHandler,
                                       IHandleCommand<ComposerCopyAsyncFinish> composerCopyAsyncFinishHandler,
                                       SagaSettings settings)
        : base(subscription, logger, mediator, settings)
    {
        // A channel exists even before any command arrives, so handlers always have one to write
        // or complete; each command swaps in a fresh one.
        _channel                          = CreateChannel();
        _logger                           = logger;
        _repository                       = repository;
        _scriptReader                     = scriptReader;
        _scriptWriter                     = scriptWriter;
        _scriptComposerReader             = scriptComposerReader;
        _scriptComposerWriter             = scriptComposerWriter;
        _entityReader                     = entityReader;
        _entityWriter                     = entityWriter;
        _addComposerToExperimentFinishHandler = addComposerToExperimentFinishHandler;
        _experimentAddComposerHandler     = experimentAddComposerHandler;
        _duplicateScriptHandler           = duplicateScriptHandler;
        _enableWriteHandler               = enableWriteHandler;
        _disableWriteHandler              = disableWriteHandler;
        _changeScriptBodyHandler          = changeScriptBodyHandler;
        _createScriptConfigurationHandler = createScriptConfigurationHandler;
        _changeComposerStartableHandler   = changeComposerStartableHandler;
        _composerCopyAsyncFinishHandler   = composerCopyAsyncFinishHandler;

        // Registration uses this saga's position repository and lists the experiment definition,
        // composer and script aggregates in the projection settings.
        Register<AddComposerToExperimentSaga>(position,
                                              new ProjectionSettings(new List<Type>
                                                                     {
                                                                         typeof(ExperimentDefinitionAggregate),
                                                                         typeof(ComposerAggregate),
                                                                         typeof(ScriptAggregate)
                                                                     },
                                                                     typeof(AddComposerToExperimentSaga)));

        // These handlers are the saga steps, each issuing the next command in the chain when not
        // restoring.
        subscription.RegisterEventHandler<ExperimentComposerAdded>(HandleAsync);
        subscription.RegisterEventHandler<ComposerCompletedChanged>(HandleAsync);
        subscription.RegisterEventHandler<ScriptConfigurationCreated>(HandleAsync);
        subscription.RegisterEventHandler<ComposerCopyAsyncFinished>(HandleAsync);
        subscription.RegisterEventHandler<AddComposerToExperimentFinished>(HandleAsync);
        subscription.RegisterEventHandler<DuplicateScriptFinished>(HandleAsync);
        subscription.RegisterEventHandler<WriteProtectionEnabled>(HandleAsync);
        // These handlers only maintain the script and composer read models and do not check
        // RestoreRunning.
        subscription.RegisterEventHandler<ScriptCreated>(HandleAsync);
        subscription.RegisterEventHandler<ScriptBodyChanged>(HandleAsync);
        subscription.RegisterEventHandler<ScriptDeleted>(HandleAsync);
        subscription.RegisterEventHandler<StandardComposerCreated>(HandleAsync);
        subscription.RegisterEventHandler<DefaultComposerCreated>(HandleAsync);
        subscription.RegisterEventHandler<ComposerRenamed>(HandleAsync);
        subscription.RegisterEventHandler<ComposerDeleted>(HandleAsync);
    }

    /// <summary>
    /// Returns once the channel is completed and drained. Example with [A, B]: [A, B] is written
    /// and A is duplicated. A's finish handler writes [B], so B runs the same chain. B's finish
    /// leaves the list empty, the entities are deleted and the channel completes. WaitToReadAsync
    /// then returns false and the success result is built.
    /// </summary>
    public async Task<CommandResult> HandleAsync(AddComposerToExperiment command)
    {
        try
        {
            // Serialises commands, because the wait loop below relies on exactly one command
            // owning _channel.
            await _commandHandler.WaitAsync()
                                 .ConfigureAwait(false);

            _logger.LogTrace("ComposerIds {ComposerIds} will be added to ExperimentId: {ExperimentId}", string.Join(',', command.ComposerList), command.AggregateId);
            // The previous command's finally block completed the old channel, and a completed
            // channel accepts no more writes, so a fresh one is needed.
            _channel = CreateChannel();

            _logger.LogTrace("Executing {@Command}", command);
            // Only Error-severity entries reject the command, before anything is written. The
            // finally block still completes the channel and releases the semaphore.
            if (command.ValidationResult.Any(item => item.Severity == ValidationErrorEnumeration.Error))
            {
                return command.ToUnsuccessfulCommandResult(_logger);
            }

            // The new channel is empty, so this write into its single slot does not wait. ToList
            // copies the list, so removals later in the chain leave command.ComposerList
            // unchanged.
            await _channel.Writer.WriteAsync(command.ComposerList.ToList())
                          .ConfigureAwait(false);

            // Each pass waits for the next list: the one written above, then those written by the
            // AddComposerToExperimentFinished handler. Any handler that completes the channel also
            // ends this loop.
            while (await _channel.Reader.WaitToReadAsync()
                                 .ConfigureAwait(false))
            {
                // With a single reader, an item announced by WaitToReadAsync should be readable.
                // If it is not, the loop stops instead of spinning.
                if (!_channel.Reader.TryRead(out var clist))
                {
                    break;
                }

                // The head of the list is the composer being processed. It is removed only by the
                // finish handler, so the loop and the event handlers always agree on which
                // composer is current.
                var nextComposer  = clist.First();
                _logger.LogTrace("Processing Composer: {Composer}", nextComposer);

                // Single throws if the composer id is missing from the read model or appears
                // twice. The composer's ScriptId then selects its script, again with Single.
                var scriptComposer = _scriptComposerReader.Get()
                                                          .Single(item => item.ResponseId == nextComposer.ComposerId);
                var script        = _scriptReader.Get()
                                                 .Single(item => item.ResponseId == scriptComposer.ScriptId);
                // Fresh ids for the duplicate script and its graph column. CopyComposerAsync later
                // points the copied composer at these same ids, which ties the new composer to the
                // new script.
                var newScriptId   = Guid.NewGuid();
                var newGraphColumnId = Guid.NewGuid();
                // The entity snapshots the source script's type, body and hash now, so later edits
                // to the source script do not reach the copy. It also carries the current composer
                // list for the event handlers.
                var entity = new AddComposerToExperimentSagaEntity(nextComposer.NewComposerId,
                                                                   0,
                                                                   command.AggregateId,
                                                                   newGraphColumnId,
                                                                   newScriptId,
                                                                   clist,
                                                                   default,
                                                                   script.ScriptType,
                                                                   false,
                                                                   false,
                                                                   default,
                                                                   script.Body,
                                                                   script.Hash,
                                                                   Guid.NewGuid());
                // Stored before DuplicateScript is sent, because the DuplicateScriptFinished
                // handler ignores the event when it finds no entity.
                await _entityWriter.UpsertAsync(entity).ConfigureAwait(false);

                // The correlation id is the new composer id, which the handlers compare with the
                // entity's ResponseId. AggregateId names the source script, and the duplicate gets
                // newScriptId and newGraphColumnId.
                var result = await _duplicateScriptHandler.HandleAsync(new DuplicateScript
                                                                       {
                                                                           CorrelationId = nextComposer.NewComposerId,
                                                                           DuplicateGraphColumnId = newGraphColumnId,
                                                                           DuplicateScriptId = newScriptId,
                                                                           DuplicateScriptType = script.ScriptType,
                                                                           AggregateId = script.ResponseId,
                                                                           ComposerId = nextComposer.NewComposerId,
                                                                           IgnoreConcurrency = true
                                                                       })
                                                          .ConfigureAwait(false);

                // A failed duplication returns its own result at once, and the finally block
                // completes the channel.
                if (!result.IsSuccessful)
                {
                    return result;
                }
            }

            return new CommandResult
                   {
                       AggregateId = command.AggregateId,
                       IsSuccessful = true
                   };
        }
        finally
        {
            // TryComplete returns false without throwing if the channel is already complete, so
            // this is harmless after the last finish handler has closed it. It also closes the
            // channel on the early returns above.
            _channel.Writer.TryComplete();
            // Paired with the WaitAsync at the top; releasing lets the next queued command start.
            _commandHandler.Release();
        }
    }

    /// <summary>
    /// Refreshes the composer read model and then advances the chain. Once the experiment has added
    /// the composer, the new composer's script configuration is re-created from values that
    /// CopyComposerAsync saved on the entity.
    /// </summary>
    private async Task HandleAsync(ExperimentComposerAdded @event)
    {
        // This read-model update runs even during restore. Single throws if ComposerId has no
        // read-model row.
        var scriptComposer = _scriptComposerReader.Get()
                                                  .Single(item => item.ResponseId == @event.ComposerId);

        scriptComposer.Name = @event.ComposerName;

        await _scriptComposerWriter.UpsertAsync(scriptComposer)
                                   .ConfigureAwait(false);

        // During restore, replayed events must not re-issue commands, so only the read-model
        // update above takes effect.
        if (RestoreRunning)
        {
            return;
        }

        // Events not started by this saga have no matching entity, so a null result means the
        // event is ignored.
        var entity = _entityReader.Get()
                                  .SingleOrDefault(item => item.ResponseId == @event.CorrelationId);

        if (entity == null)
        {
            return;
        }

        // The list head is the composer currently being added; its NewComposerId identifies the
        // copy.
        var nextComposer = entity.ComposerList.First();

        // The saga's script type is mapped onto the composer contract's enum, and any value other
        // than Composer or CustomScript throws ArgumentOutOfRangeException. CustomScriptBody is
        // the body snapshotted when the entity was created.
        var result = await _createScriptConfigurationHandler.HandleAsync(new CreateScriptConfiguration
                                                                         {
                                                                             AggregateId = nextComposer.NewComposerId,
                                                                             CorrelationId = entity.ResponseId,
                                                                             IgnoreConcurrency = true,
                                                                             ScriptType = entity.ScriptType switch
                                                                                          {
                                                                                              ScriptTypeEnum.Composer =>
                                                                                                  Contract.Contexts.ExperimentContext.Aggregate.Composer.ScriptTypeEnum.Composer,
                                                                                              ScriptTypeEnum.CustomScript =>
                                                                                                  Contract.Contexts.ExperimentContext.Aggregate.Composer.ScriptTypeEnum.CustomScript,
                                                                                              _ => throw new ArgumentOutOfRangeException(entity.ScriptType.ToString())
                                                                                          },
                                                                             CellGroupId = nextComposer.CellGroupId,
                                                                             ExperimentId = entity.ExperimentId,
                                                                             IsExperimentComposer = true,
                                                                             IsProgressPossible = entity.IsProgressPossible,
                                                                             ScriptConfiguration = entity.ScriptConfiguration,
                                                                             CustomScriptBody = entity.ScriptBody
                                                                         }
                                                                        )
                                            .ConfigureAwait(false);

        // On failure the channel is completed so the command loop stops waiting, and the failure
        // is then thrown from this handler.
        if (!result.IsSuccessful)
        {
            _channel.Writer.TryComplete();
            throw result.ToException("CreateScriptConfiguration");
        }
    }

    /// <summary>
    /// Follows CreateScriptConfiguration and applies the startable flag recorded from the source
    /// composer, which the entity stores as IsComposerComplete.
    /// </summary>
    private async Task HandleAsync(ScriptConfigurationCreated @event)
    {
        if (RestoreRunning)
        {
            return;
        }

        var entity = _entityReader.Get()
                                  .SingleOrDefault(item => item.ResponseId == @event.CorrelationId);

        if (entity == null)
        {
            return;
        }

        // Same lookup pattern as the previous step: entity by correlation id, current composer
        // from the list head.
        var nextComposer = entity.ComposerList.First();

        var result = await _changeComposerStartableHandler.HandleAsync(new ChangeComposerStartable
                                                                       {
                                                                           AggregateId = nextComposer.NewComposerId,
                                                                           CorrelationId = entity.ResponseId,
                                                                           IgnoreConcurrency = true,
                                                                           CellGroupId = nextComposer.CellGroupId,
                                                                           ExperimentId = entity.ExperimentId,
                                                                           IsExperimentComposer = true,
                                                                           IsStartable = entity.IsComposerComplete
                                                                       }
                                                                      )
                                            .ConfigureAwait(false);

        // Completes the channel so the command loop ends, then throws.
        if (!result.IsSuccessful)
        {
            _channel.Writer.TryComplete();
            throw result.ToException("ChangeComposerStartable");
        }
    }

    /// <summary>
    /// Follows ChangeComposerStartable and issues the final command for the new composer.
    /// </summary>
    private async Task HandleAsync(ComposerCompletedChanged @event)
    {
        if (RestoreRunning)
        {
            return;
        }

        var entity = _entityReader.Get()
                                  .SingleOrDefault(item => item.ResponseId == @event.CorrelationId);

        if (entity == null)
        {
            return;
        }

        var nextComposer = entity.ComposerList.First();

        // The finish command targets the new composer and names the experiment. Its finished event
        // is matched to the entity by the same correlation id.
        var result = await _addComposerToExperimentFinishHandler.HandleAsync(new AddComposerToExperimentFinish
                                                                {
                                                                    AggregateId = nextComposer.NewComposerId,
                                                                    ExperimentId = entity.ExperimentId,
                                                                    CorrelationId = entity.ResponseId,
                                                                    IgnoreConcurrency = true
                                                                }
                                                               )
                                   .ConfigureAwait(false);

        // Completes the channel so the command loop ends, then throws.
        if (!result.IsSuccessful)
        {
            _channel.Writer.TryComplete();
            throw result.ToException("AddComposerToExperimentFinish");
        }
    }

    /// <summary>
    /// Closes one composer's chain and either hands the shortened list back to the command loop or
    /// ends the whole command.
    /// </summary>
    private async Task HandleAsync(AddComposerToExperimentFinished @event)
    {
        if (RestoreRunning)
        {
            return;
        }

        var entity = _entityReader.Get()
                                  .SingleOrDefault(item => item.ResponseId == @event.CorrelationId);

        if (entity == null)
        {
            return;
        }

        // Removing the head makes the next composer current, and the entity is saved with the
        // shorter list. Example: [A, B, C] becomes [B, C].
        var nextComposer = entity.ComposerList.First();
        entity.ComposerList.Remove(nextComposer);

        await _entityWriter.UpsertAsync(entity)
                           .ConfigureAwait(false);

        // Writing the remainder wakes the command loop, which creates a new entity for the new
        // head. The loop has already read the previous item, so the single slot is free.
        if (entity.ComposerList.Any())
        {
            await _channel.Writer.WriteAsync(entity.ComposerList)
                          .ConfigureAwait(false);
        }
        else
        {
            // With nothing left, every saga entity is deleted, including those of earlier
            // composers in this command. Completing the channel then lets the command return.
            await _entityWriter.DeleteAllAsync()
                               .ConfigureAwait(false);

            _channel.Writer.TryComplete();
        }
    }

    /// <summary>
    /// Branches on the source script type. A composer script goes straight to copying the composer
    /// stream. A custom script first has its body written to the duplicate, and the copy follows
    /// from WriteProtectionEnabled.
    /// </summary>
    private async Task HandleAsync(DuplicateScriptFinished @event)
    {
        if (RestoreRunning)
        {
            return;
        }

        var entity = _entityReader.Get()
                                  .SingleOrDefault(item => item.ResponseId == @event.CorrelationId);

        if (entity == null)
        {
            return;
        }

        // nextComposer is used here only for the details of a failed copy.
        var nextComposer  = entity.ComposerList.First();
        CommandResult result;

        switch (entity.ScriptType)
        {
            case ScriptTypeEnum.Composer:
            {
                // For composer scripts the chain continues from ComposerCopyAsyncFinished, which
                // CopyComposerAsync triggers after a successful copy.
                var copyResult = await CopyComposerAsync(entity).ConfigureAwait(false);

                if (!copyResult.IsSuccessful)
                {
                    _channel.Writer.TryComplete();
                    throw copyResult.ToCopyAsyncException(nameof(ComposerAggregate), nextComposer.ComposerId, nextComposer.NewComposerId);
                }

                return;
            }
            case ScriptTypeEnum.CustomScript:
                // Returns the EnableWriteProtection result when the body change succeeds, so
                // success here means protection is back on.
                result = await ChangeScriptBodyOnCustomScriptsAsync(entity).ConfigureAwait(false);

                if (!result.IsSuccessful)
                {
                    _channel.Writer.TryComplete();
                    throw result.ToException("AddComposerToExperiment");
                }

                break;
            default:
                // Any other script type throws ArgumentOutOfRangeException.
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Runs after ChangeScriptBodyAsync re-enables protection on the duplicated custom script. The
    /// entity is found by WriteProtectionCorrelationId rather than ResponseId, because that is the
    /// correlation id EnableWriteProtection was given.
    /// </summary>
    private async Task HandleAsync(WriteProtectionEnabled @event)
    {
        if (RestoreRunning)
        {
            return;
        }

        var entity = _entityReader.Get()
                                  .SingleOrDefault(item => item.WriteProtectionCorrelationId == @event.CorrelationId);

        if (entity == null)
        {
            return;
        }

        var nextComposer = entity.ComposerList.First();
        // From here the custom-script path joins the composer path, and both continue with the
        // stream copy.
        var copyResult   = await CopyComposerAsync(entity).ConfigureAwait(false);

        if (!copyResult.IsSuccessful)
        {
            _channel.Writer.TryComplete();
            throw copyResult.ToCopyAsyncException(nameof(ComposerAggregate), nextComposer.ComposerId, nextComposer.NewComposerId);
        }
    }

    /// <summary>
    /// After the copied composer is finished, adds it to the experiment definition using the ids
    /// and values collected on the entity.
    /// </summary>
    private async Task HandleAsync(ComposerCopyAsyncFinished @event)
    {
        if (RestoreRunning)
        {
            return;
        }

        var entity = _entityReader.Get()
                                  .SingleOrDefault(item => item.ResponseId == @event.CorrelationId);

        if (entity == null)
        {
            return;
        }

        var nextComposer = entity.ComposerList.First();

        // Targets the experiment aggregate. The name comes from the list item, GraphColumnId and
        // ScriptId are the ids created in the command loop, and description, completeness and
        // progress come from CopyComposerAsync. ScriptType is mapped onto the experiment
        // definitions enum, and other values throw.
        var result = await _experimentAddComposerHandler.HandleAsync(new ExperimentAddComposer
                                                                     {
                                                                         AggregateId = entity.ExperimentId,
                                                                         CorrelationId = entity.ResponseId,
                                                                         IgnoreConcurrency = true,
                                                                         CellGroupId = nextComposer.CellGroupId,
                                                                         ComposerDescription = entity.ComposerDescription,
                                                                         ComposerId = nextComposer.NewComposerId,
                                                                         ComposerName = nextComposer.Name,
                                                                         GraphColumnId = entity.NewGraphColumnId,
                                                                         IsComposerComplete = entity.IsComposerComplete,
                                                                         IsProgressPossible = entity.IsProgressPossible,
                                                                         ScriptId = entity.NewScriptId,
                                                                         ScriptType = entity.ScriptType switch
                                                                                      {
                                                                                          ScriptTypeEnum.Composer =>
                                                                                              Aggregates.ExperimentDefinitions.ScriptTypeEnum.Composer,
                                                                                          ScriptTypeEnum.CustomScript =>
                                                                                              Aggregates.ExperimentDefinitions.ScriptTypeEnum.CustomScript,
                                                                                          _ => throw new ArgumentOutOfRangeException(entity.ScriptType.ToString())
                                                                                      }
                                                                     }
                                                                    )
                                            .ConfigureAwait(false);


        if (!result.IsSuccessful)
        {
            _channel.Writer.TryComplete();
            throw result.ToException("ExperimentAddComposer");
        }
    }

    /// <summary>
    /// Called only from the CustomScript branch, so the Composer case just returns the preset
    /// success, and unknown types throw.
    /// </summary>
    private async Task<CommandResult> ChangeScriptBodyOnCustomScriptsAsync(AddComposerToExperimentSagaEntity entity)
    {
        var result = new CommandResult {IsSuccessful = true};

        switch (entity.ScriptType)
        {
            case ScriptTypeEnum.Composer:
                break;
            case ScriptTypeEnum.CustomScript:
                result = await ChangeScriptBodyAsync(entity).ConfigureAwait(false);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return result;
    }

    /// <summary>
    /// Writes the snapshotted source body and hash onto the duplicated script, lifting write
    /// protection first and restoring it afterwards.
    /// </summary>
    private async Task<CommandResult> ChangeScriptBodyAsync(AddComposerToExperimentSagaEntity entity)
    {
        // Protection on the new script must be off before ChangeScriptBody can write to it.
        await _disableWriteHandler.HandleAsync(new DisableWriteProtection
        {
            AggregateId = entity.NewScriptId,
            CorrelationId = entity.ResponseId,
            IgnoreConcurrency = true
        }).ConfigureAwait(false);

        _logger.LogInformation("Change Script Body. ScriptId : {ScriptId}", entity.NewScriptId);

        var result = await _changeScriptBodyHandler.HandleAsync(new ChangeScriptBody
                                                                {
                                                                    AggregateId = entity.NewScriptId,
                                                                    CorrelationId = entity.ResponseId,
                                                                    IgnoreConcurrency = true,
                                                                    Body = entity.ScriptBody,
                                                                    Hash = entity.ScriptHash
                                                                }
                                                               )
                                            .ConfigureAwait(false);

        // A failed body change is returned before protection is re-enabled, and the caller then
        // completes the channel and throws.
        if (!result.IsSuccessful)
        {
            return result;
        }

        // Uses WriteProtectionCorrelationId rather than ResponseId, so the WriteProtectionEnabled
        // handler can find this entity and continue with the composer copy.
        var enableWriteResult = await _enableWriteHandler.HandleAsync(new EnableWriteProtection
                                                                      {
                                                                          AggregateId = entity.NewScriptId,
                                                                          CorrelationId = entity.WriteProtectionCorrelationId,
                                                                          IgnoreConcurrency = true
                                                                      }
                                                                     )
                                                         .ConfigureAwait(false);

        return enableWriteResult;
    }

    /// <summary>
    /// Copies the source composer's event stream to NewComposerId, rewriting events that identify
    /// the composer and replacing others with NullEvent. Values read out of the source events are
    /// saved on the entity before ComposerCopyAsyncFinish is issued, because the handlers that
    /// follow read them from there.
    /// </summary>
    private async Task<PersistanceResult> CopyComposerAsync(AddComposerToExperimentSagaEntity entity)
    {
        // The conversion lambdas capture these locals and fill them while CopyAsync converts
        // events. Their values are meaningful only after CopyAsync returns; with no matching
        // events they stay empty or false.
        var description    = string.Empty;
        var isStartable    = false;
        var scriptConfiguration = string.Empty;
        var isProgressPossible = false;
        var nextComposer = entity.ComposerList.First();

        // Keyed by event type. Lambdas return either the modified event for the copy or a
        // NullEvent in its place. Renames, startable changes, script configuration and the finish,
        // lock and import markers all become NullEvent.
        var conversions = new Dictionary<Type, Func<IAggregateEvent, IAggregateEvent>>
                          {
                              {
                                  typeof(StandardComposerCreated), (aggregateEvent) =>
                                                                   {
                                                                       // Creation events are rewritten so the copy is an
                                                                       // experiment composer named after the list item,
                                                                       // placed in the requested cell group and experiment,
                                                                       // and pointing at the duplicate script's ids instead
                                                                       // of the source's.
                                                                       var @event = (StandardComposerCreated) aggregateEvent;
                                                                       @event.Name           = nextComposer.Name;
                                                                       @event.IsExperimentComposer = true;
                                                                       @event.CellGroupId    = nextComposer.CellGroupId;
                                                                       @event.ExperimentId   = entity.ExperimentId;
                                                                       @event.Script.GraphColumnId = entity.NewGraphColumnId;
                                                                       @event.Script.ScriptId = entity.NewScriptId;
                                                                       // Captured so ExperimentAddComposer can pass the
                                                                       // description on. A later ComposerDescriptionChanged
                                                                       // overwrites it: created with "X" and then changed
                                                                       // to "Y" gives "Y" when events are converted in
                                                                       // stream order.
                                                                       description        = @event.Description;
                                                                       return @event;
                                                                   }
                              },
                              {
                                  typeof(DefaultComposerCreated), (aggregateEvent) =>
                                                                  {
                                                                      // Same rewrite as for StandardComposerCreated, so
                                                                      // both creation kinds produce the same kind of copy.
                                                                      var @event = (DefaultComposerCreated) aggregateEvent;
                                                                      @event.Name           = nextComposer.Name;
                                                                      @event.IsExperimentComposer = true;
                                                                      @event.CellGroupId    = nextComposer.CellGroupId;
                                                                      @event.ExperimentId   = entity.ExperimentId;
                                                                      @event.Script.GraphColumnId = entity.NewGraphColumnId;
                                                                      @event.Script.ScriptId = entity.NewScriptId;
                                                                      description        = @event.Description;
                                                                      return @event;
                                                                  }
                              },
                              {
                                  typeof(ComposerRenamed), (_) => new NullEvent()
                              },
                              {
                                  typeof(ComposerStartableChanged), (aggregateEvent) =>
                                                                    {
                                                                        // Only recorded here; ChangeComposerStartable
                                                                        // re-applies it to the new composer after the script
                                                                        // configuration exists.
                                                                        var @event = (ComposerStartableChanged) aggregateEvent;
                                                                        isStartable = @event.IsStartable;
                                                                        return new NullEvent();
                                                                    }
                              },
                              {
                                  typeof(ComposerDescriptionChanged), (aggregateEvent) =>
                                                                      {
                                                                          // This event is kept in the copy and also tracked,
                                                                          // so the last description seen wins.
                                                                          var @event = (ComposerDescriptionChanged) aggregateEvent;
                                                                          description = @event.Description;
                                                                          return @event;
                                                                      }
                              },
                              {
                                  typeof(CopyComposerFinished), (_) => new NullEvent()
                              },
                              {
                                  typeof(AddComposerToExperimentFinished), (_) => new NullEvent()
                              },
                              {
                                  typeof(ComposerCopyAsyncFinished), (_) => new NullEvent()
                              },
                              {
                                  typeof(ScriptConfigurationCreated), (aggregateEvent) =>
                                                                      {
                                                                          // Configuration and progress are recorded instead of
                                                                          // copied, then re-created through
                                                                          // CreateScriptConfiguration with the experiment's id
                                                                          // and cell group.
                                                                          var @event = (ScriptConfigurationCreated) aggregateEvent;
                                                                          scriptConfiguration = @event.ScriptConfiguration;
                                                                          isProgressPossible = @event.IsProgressPossible;
                                                                          return new NullEvent();
                                                                      }
                              },
                              {
                                  typeof(ComposerLocked), (_) => new NullEvent()
                              },
                              {
                                  typeof(ImportComposerFinished), (_) => new NullEvent()
                              }
                          };

        _logger.LogInformation("Duplicating Composer {SrcId} to {DestId}. ScriptId (destination): {ScriptId}", 
                               nextComposer.ComposerId,
                               nextComposer.NewComposerId,
                               entity.NewScriptId);

        // On failure nothing is written to the entity, and the caller completes the channel and
        // throws.
        var result = await _repository.CopyAsync<ComposerAggregate>(nextComposer.ComposerId, nextComposer.NewComposerId, conversions)
                                      .ConfigureAwait(false);

        if (!result.IsSuccessful)
        {
            return result;
        }

        // IsComposerComplete takes the recorded startable flag, which later becomes IsStartable in
        // ChangeComposerStartable.
        entity.ComposerDescription = description;
        entity.IsProgressPossible = isProgressPossible;
        entity.IsComposerComplete = isStartable;
        entity.ScriptConfiguration = scriptConfiguration;
        
        // Saved before ComposerCopyAsyncFinish, because its event's handler reads these values
        // from the stored entity.
        await _entityWriter.UpsertAsync(entity)
                           .ConfigureAwait(false);

        var finishResult = await _composerCopyAsyncFinishHandler.HandleAsync(new ComposerCopyAsyncFinish
                                                          {
                                                              AggregateId = nextComposer.NewComposerId,
                                                              CorrelationId = entity.ResponseId,
                                                              IgnoreConcurrency = true
                                                          }
                                                         )
                                             .ConfigureAwait(false);

        // A failed finish is thrown here after completing the channel, while a failed copy is
        // returned to the caller.
        if (!finishResult.IsSuccessful)
        {
            _channel.Writer.TryComplete();
            throw finishResult.ToException("ComposerCopyAsyncFinish");
        }

        // Returns the copy result, which is reached only after the finish command has also
        // succeeded.
        return result;
    }

    /// <summary>
    /// Capacity 1 in Wait mode makes a second write wait until the loop has read the first. The
    /// single-reader and single-writer options match one loop reading and writes that do not
    /// overlap.
    /// </summary>
    private static Channel<IList<AddComposerToExperimentEntity>> CreateChannel()
    {
        var options = new BoundedChannelOptions(1)
                      {
                          FullMode     = BoundedChannelFullMode.Wait,
                          SingleReader = true,
                          SingleWriter = true
                      };

        return System.Threading.Channels.Channel.CreateBounded<IList<AddComposerToExperimentEntity>>(options);
    }

    /// <summary>
    /// Records each created script with its type; body and hash stay default until a
    /// ScriptBodyChanged arrives.
    /// </summary>
    private async Task HandleAsync(ScriptCreated @event)
    {
        await _scriptWriter.UpsertAsync(new AddComposerToExperimentSagaScript(@event.AggregateId,
                                                                              0,
                                                                              default,
                                                                              default,
                                                                              @event.ScriptType))
                           .ConfigureAwait(false);
    }

    /// <summary>
    /// Single throws if the script was never recorded through ScriptCreated.
    /// </summary>
    private async Task HandleAsync(ScriptBodyChanged @event)
    {
        var script = _scriptReader.Get()
                                  .Single(item => item.ResponseId == @event.AggregateId);

        // The latest body and hash are what the command loop later snapshots into a new saga
        // entity.
        script.Body = @event.Body;
        script.Hash = @event.Hash;

        await _scriptWriter.UpsertAsync(script)
                           .ConfigureAwait(false);
    }

    /// <summary>
    /// Removes the script row; Single throws if it is absent.
    /// </summary>
    private async Task HandleAsync(ScriptDeleted @event)
    {
        var script = _scriptReader.Get()
                                  .Single(item => item.ResponseId == @event.AggregateId);

        await _scriptWriter.DeleteAsync(script)
                           .ConfigureAwait(false);
    }

    /// <summary>
    /// Records each new composer with the script it points to, which the command loop uses to find
    /// the source script.
    /// </summary>
    private async Task HandleAsync(StandardComposerCreated @event)
    {
        await _scriptComposerWriter.UpsertAsync(new AddComposerToExperimentSagaScriptComposer(@event.AggregateId,
                                                                                              0,
                                                                                              @event.Name,
                                                                                              @event.ExperimentId,
                                                                                              @event.CellGroupId,
                                                                                              @event.Script.ScriptId,
                                                                                              @event.IsExperimentComposer))
                                   .ConfigureAwait(false);
    }

    /// <summary>
    /// Same record as for standard composers, so both creation kinds can be duplicated.
    /// </summary>
    private async Task HandleAsync(DefaultComposerCreated @event)
    {
        await _scriptComposerWriter.UpsertAsync(new AddComposerToExperimentSagaScriptComposer(@event.AggregateId,
                                                                                              0,
                                                                                              @event.Name,
                                                                                              @event.ExperimentId,
                                                                                              @event.CellGroupId,
                                                                                              @event.Script.ScriptId,
                                                                                              @event.IsExperimentComposer))
                                   .ConfigureAwait(false);
    }

    /// <summary>
    /// Keeps the stored name current; Single throws if the composer was never recorded.
    /// </summary>
    private async Task HandleAsync(ComposerRenamed @event)
    {
        var script = _scriptComposerReader.Get()
                                          .Single(item => item.ResponseId == @event.AggregateId);

        script.Name = @event.Name;

        await _scriptComposerWriter.UpsertAsync(script)
                                   .ConfigureAwait(false);
    }

    /// <summary>
    /// Removes the composer row; Single throws if it is absent.
    /// </summary>
    private async Task HandleAsync(ComposerDeleted @event)
    {
        var script = _scriptComposerReader.Get()
                                          .Single(item => item.ResponseId == @event.AggregateId);

        await _scriptComposerWriter.DeleteAsync(script)
                                   .ConfigureAwait(false);
    }
}
