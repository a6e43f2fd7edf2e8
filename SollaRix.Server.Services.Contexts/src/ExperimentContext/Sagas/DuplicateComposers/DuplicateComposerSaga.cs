/*
 * Duplicates a composer in two steps tied together by the command's correlation id. The
 * DuplicateComposer handler runs one command at a time. It looks up the source composer's script,
 * stores a pending DuplicateComposerEntity with freshly generated script and graph column ids, and
 * dispatches DuplicateScript. When a DuplicateScriptFinished event with a matching correlation id
 * arrives, the saga copies the composer's event stream to the new id, rewriting selected events
 * along the way. It then deletes the pending entity and sends CopyComposerFinish. Separately, the
 * composer events keep a per-composer name table current, and GenerateComposerName reads that
 * table to choose a free name for the copy.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Script;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Composer;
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
using ComposerScriptTypeEnum = SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer.ScriptTypeEnum;
using ScriptScriptTypeEnum = SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Script.ScriptTypeEnum;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateComposers
{
  public class DuplicateComposerSaga : SagaBase, IHandleCommand<DuplicateComposer>
  {
    private readonly ILogger<DuplicateComposerSaga> _logger;
    private readonly IAggregateRepository _repository;

    /// <summary>
    /// Pending duplications, one per correlation id. The command handler writes them and the
    /// DuplicateScriptFinished handler consumes them.
    /// </summary>
    private readonly IReadModelReader<DuplicateComposerEntity> _entityReader;
    private readonly IReadModelWriter<DuplicateComposerEntity> _entityWriter;

    /// <summary>
    /// Name and experiment flag per composer id, kept current from composer events. This is the
    /// lookup table behind GenerateComposerName.
    /// </summary>
    private readonly IReadModelReader<DuplicateComposerSagaScriptComposer> _scriptComposerReader;
    private readonly IReadModelWriter<DuplicateComposerSagaScriptComposer> _scriptComposerWriter;

    private readonly IHandleCommand<DuplicateScript> _duplicateScriptHandler;
    private readonly IHandleCommand<CopyComposerFinish> _copyComposerFinishedHandler;

    
    /// <summary>
    /// A single-slot semaphore, so overlapping DuplicateComposer commands run one after another;
    /// the finally block releases it.
    /// </summary>
    private readonly SemaphoreSlim _commandHandler = new(1, 1);

    public DuplicateComposerSaga(
      ICatchupSubscriptionHandler subscription,
      ILogger<DuplicateComposerSaga> logger,
      IMediator mediator,
      IAggregateRepository repository,
      IReadModelReader<DuplicateComposerEntity> entityReader,
      IReadModelWriter<DuplicateComposerEntity> entityWriter,
      IReadModelReader<DuplicateComposerSagaScriptComposer> scriptComposerReader,
      IReadModelWriter<DuplicateComposerSagaScriptComposer> scriptComposerWriter,
      IHandleCommand<DuplicateScript> duplicateScriptHandler,
      IHandleCommand<CopyComposerFinish> copyComposerFinishedHandler,
      IAggregatePositionRepository<DuplicateComposerSaga> position,
      SagaSettings settings) :
      base(
        subscription,
        logger,
        mediator,
        settings)
    {
      _logger = logger;
      _repository = repository;
      _entityReader = entityReader;
      _entityWriter = entityWriter;
      _scriptComposerReader = scriptComposerReader;
      _scriptComposerWriter = scriptComposerWriter;
      _duplicateScriptHandler = duplicateScriptHandler;
      _copyComposerFinishedHandler = copyComposerFinishedHandler;

      // Subscribes the saga to the event streams of the script, composer and experiment definition
      // aggregates, passing the position repository along.
      base.Register<DuplicateComposerSaga>(
        position,
        new ProjectionSettings(
          new List<Type>
          {
            typeof(ScriptAggregate),
            typeof(ComposerAggregate),
            typeof(ExperimentDefinitionAggregate)
          },
          typeof(DuplicateComposerSaga)));

      // DuplicateScriptFinished drives the copy step, and the remaining handlers maintain the
      // composer name table.
      subscription.RegisterEventHandler<DuplicateScriptFinished>(HandleAsync);
      subscription.RegisterEventHandler<StandardComposerCreated>(HandleAsync);
      subscription.RegisterEventHandler<DefaultComposerCreated>(HandleAsync);
      subscription.RegisterEventHandler<ComposerRenamed>(HandleAsync);
      subscription.RegisterEventHandler<ComposerDeleted>(HandleAsync);
      subscription.RegisterEventHandler<ExperimentComposerAdded>(HandleAsync);

    }

    /// <summary>
    /// Returns an unsuccessful result on validation errors, passes through a failed DuplicateScript
    /// result unchanged, and otherwise reports success under the duplicate composer id. The
    /// composer copy itself happens later, in the DuplicateScriptFinished handler.
    /// </summary>
    public async Task<CommandResult> HandleAsync(DuplicateComposer command)
    {
      try
      {
        await _commandHandler
              .WaitAsync()
              .ConfigureAwait(false);

        _logger.LogInformation(
          "Duplicating Composer {ComposerId} to {DestinationId}",
          command.AggregateId,
          command.DuplicateComposerId);

        // Only entries of Error severity stop the command, and they do so before anything is
        // stored; other severities let it continue.
        if (command.ValidationResult.Any(item => item.Severity == ValidationErrorEnumeration.Error))
        {
          return command.ToUnsuccessfulCommandResult(_logger);
        }

        var composerEvents = await _repository
          .GetEventsAsync<ComposerAggregate>(command.AggregateId)
          .ConfigureAwait(false);

        // Single throws if the stream holds zero or several creation events, so the source
        // composer must have exactly one.
        var composerCreated = composerEvents
          .OfType<IComposerCreated>()
          .Single();

        var scriptId = composerCreated.Script.ScriptId;
        var scriptType = composerCreated.ScriptType;

        // Both ids are generated here and stored, so the later composer copy can point at the same
        // script and graph column that DuplicateScript creates.
        var duplicateScriptId = Guid.NewGuid();
        var duplicateGraphColumnId = Guid.NewGuid();

        // The entity is stored before DuplicateScript is dispatched, keyed by correlation id, so
        // that the finished event, matched on that id, can find it.
        await _entityWriter
          .UpsertAsync(
            new DuplicateComposerEntity(
              responseId: command.CorrelationId,
              versionNumber: 0,
              sourceComposerId: command.AggregateId,
              duplicateComposerId: command.DuplicateComposerId,
              duplicateScriptId: duplicateScriptId,
              duplicateGraphColumnId: duplicateGraphColumnId))
          .ConfigureAwait(false);

        // IgnoreConcurrency is set, and the duplicate script carries the new composer id and the
        // same correlation id that the finished handler later matches on.
        var duplicateScriptResult = await _duplicateScriptHandler
          .HandleAsync(
            new DuplicateScript
            {
              AggregateId = scriptId,
              DuplicateScriptId = duplicateScriptId,
              DuplicateGraphColumnId = duplicateGraphColumnId,
              DuplicateScriptType = scriptType switch
              {
                ComposerScriptTypeEnum.Composer => ScriptScriptTypeEnum.Composer,
                ComposerScriptTypeEnum.CustomScript => ScriptScriptTypeEnum.CustomScript,
                _ => throw new ArgumentOutOfRangeException()
              },
              CorrelationId = command.CorrelationId,
              ComposerId = command.DuplicateComposerId,
              IgnoreConcurrency = true
            })
          .ConfigureAwait(false);

        // A failed script duplication is returned as it is, and the stored entity stays in place.
        if (!duplicateScriptResult.IsSuccessful)
        {
          return duplicateScriptResult;
        }
        
        return new CommandResult
        {
          AggregateId = command.DuplicateComposerId,
          IsSuccessful = true
        };
      }
      finally
      {
        _commandHandler.Release();
      }
    }

    /// <summary>
    /// Finishes a duplication: it finds the pending entity, copies the composer stream with
    /// rewritten events, deletes the entity, and then sends CopyComposerFinish.
    /// </summary>
    private async Task HandleAsync(DuplicateScriptFinished @event)
    {
      // Does nothing while RestoreRunning is true.
      if (RestoreRunning)
      {
        return;
      }

      // Finished events whose correlation id has no pending entity belong to some other script
      // duplication and are ignored.
      var entity =
        _entityReader
          .Get()
          .SingleOrDefault(item => item.ResponseId == @event.CorrelationId);

      if (entity is null)
      {
        return;
      }

      // The creation lambdas set this flag and the ComposerRenamed lambda reads it, so the
      // creation event has to be rewritten before any rename in the stream.
      var isExperimentComposer = false;

      //for standard composer -> change isExperimentComposer (false), generate name, make scriptId    : StandardComposerCreated
      //for default composer -> same like for standard                                                 : DefaultComposerCreated
      //for rename command -> generate name                                                            : ComposerRenamed
      //for finished events -> remove section as no more step is needed for duplication                : CopyComposerFinished, AddComposerToExperimentFinished, ComposerCopyAsyncFinished, ComposerLocked, ImportComposerFinished
      //and for remaining events -> change isExperimentComposer to false                               : ComposerStartableChanged, ScriptConfigurationCreated
      var eventConfig = new Dictionary<Type, Func<IAggregateEvent, IAggregateEvent>>
      {
        {
          typeof(StandardComposerCreated), aggregateEvent =>
          {
            var composerCreated = (StandardComposerCreated)aggregateEvent;

            // The source's flag is read before it is cleared below. It decides the suffix: a
            // non-experiment composer named Growth becomes Growth - Copy, while an experiment
            // composer keeps Growth, plus a counter if that name is taken.
            isExperimentComposer = composerCreated.IsExperimentComposer;
            composerCreated.Name = GenerateComposerName(composerCreated.Name, isExperimentComposer);
            // Points the copy at the script and graph column ids generated in the command handler.
            composerCreated.Script.ScriptId = entity.DuplicateScriptId;
            composerCreated.Script.GraphColumnId = entity.DuplicateGraphColumnId;
            // The copy is detached from its experiment and cell group and stored as a
            // non-experiment composer.
            composerCreated.ExperimentId = Guid.Empty;
            composerCreated.CellGroupId = Guid.Empty;
            composerCreated.IsExperimentComposer = false;
            return composerCreated;
          }
        },
        {
          typeof(DefaultComposerCreated), aggregateEvent =>
          {
            var defaultComposerCreated = (DefaultComposerCreated)aggregateEvent;

            // Same rewrite as for StandardComposerCreated, applied to default composers.
            isExperimentComposer = defaultComposerCreated.IsExperimentComposer;
            defaultComposerCreated.Name = GenerateComposerName(defaultComposerCreated.Name, isExperimentComposer);
            defaultComposerCreated.Script.ScriptId = entity.DuplicateScriptId;
            defaultComposerCreated.Script.GraphColumnId = entity.DuplicateGraphColumnId;
            defaultComposerCreated.ExperimentId = Guid.Empty;
            defaultComposerCreated.CellGroupId = Guid.Empty;
            defaultComposerCreated.IsExperimentComposer = false;
            return defaultComposerCreated;
          }
        },
        {
          typeof(ComposerRenamed), aggregateEvent =>
          {
            var renamedComposer = (ComposerRenamed)aggregateEvent;

            // Renames go through the same naming, using the flag captured from the creation event,
            // so the copy's later names also avoid clashes.
            renamedComposer.Name = GenerateComposerName(renamedComposer.Name, isExperimentComposer);
            renamedComposer.ExperimentId = Guid.Empty;
            renamedComposer.CellGroupId = Guid.Empty;
            return renamedComposer;
          }
        },
        {
          typeof(CopyComposerFinished), _ => new NullEvent()
        },
        {
          typeof(AddComposerToExperimentFinished), _ => new NullEvent()
        },
        {
          typeof(ComposerCopyAsyncFinished), _ => new NullEvent()
        },
        {
          typeof(ComposerLocked), _ => new NullEvent()
        },
        {
          typeof(ImportComposerFinished), _ => new NullEvent()
        },
        {
          typeof(ComposerStartableChanged), aggregateEvent =>
          {
            var composerStartableChanged = (ComposerStartableChanged)aggregateEvent;
            // Kept in line with the rewritten creation event, which marks the copy as a
            // non-experiment composer.
            composerStartableChanged.IsExperimentComposer = false;
            return composerStartableChanged;
          }
        },
        {
          typeof(ScriptConfigurationCreated), aggregateEvent =>
          {
            var scriptConfigurationCreated = (ScriptConfigurationCreated)aggregateEvent;
            // Cleared for the same reason as in the ComposerStartableChanged rewrite.
            scriptConfigurationCreated.IsExperimentComposer = false;
            return scriptConfigurationCreated;
          }
        }
      };
      
      //Copies aggregate (no need to check for errors concerning validation, concurrency etc. as we generated id and use same aggregate)
      var copyComposerResult = await _repository
        .CopyAsync<ComposerAggregate>(
          entity.SourceComposerId,
          entity.DuplicateComposerId,
          eventConfig)
        .ConfigureAwait(false);
            
      // A failed copy throws before the entity is deleted, so a retried DuplicateScriptFinished
      // still finds it.
      if (!copyComposerResult.IsSuccessful)
      {
        throw copyComposerResult.ToCopyAsyncException(
          nameof(ComposerAggregate),
          entity.SourceComposerId,
          entity.DuplicateComposerId);
      }

      //Delete remembered entity for duplicate composer saga
      await _entityWriter
        .DeleteAsync(entity)
        .ConfigureAwait(false);

      // Sent after the entity is deleted, so a repeated finished event finds no entity and does
      // not copy a second time.
      await _copyComposerFinishedHandler
        .HandleAsync(
          new CopyComposerFinish
          {
            IgnoreConcurrency = true,
            AggregateId = entity.DuplicateComposerId,
            CorrelationId = entity.ResponseId
          })
        .ConfigureAwait(false);

      Logger.LogInformation(
        "Duplicate composer {SourceId} to {DestinationId} finished",
        entity.SourceComposerId,
        entity.DuplicateComposerId);
    }

    /// <summary>
    /// Records each new composer's name and flag with version 0, keyed by the composer's aggregate
    /// id.
    /// </summary>
    private async Task HandleAsync(StandardComposerCreated @event)
    {
      await _scriptComposerWriter
        .UpsertAsync(
          new DuplicateComposerSagaScriptComposer(
            @event.AggregateId,
            0,
            @event.Name,
            @event.IsExperimentComposer))
        .ConfigureAwait(false);
    }

    private async Task HandleAsync(DefaultComposerCreated @event)
    {
      await _scriptComposerWriter
        .UpsertAsync(
          new DuplicateComposerSagaScriptComposer(
            @event.AggregateId,
            0,
            @event.Name,
            @event.IsExperimentComposer))
        .ConfigureAwait(false);
    }

    /// <summary>
    /// Single throws if the composer was never recorded, so its creation event has to be handled
    /// before the rename.
    /// </summary>
    private async Task HandleAsync(ComposerRenamed @event)
    {
      var composer =
        _scriptComposerReader
          .Get()
          .Single(item => item.ResponseId == @event.AggregateId);

      composer.Name = @event.Name;

      await _scriptComposerWriter
        .UpsertAsync(composer)
        .ConfigureAwait(false);
    }
    
    /// <summary>
    /// Removing the record frees the deleted composer's name for GenerateComposerName.
    /// </summary>
    private async Task HandleAsync(ComposerDeleted @event)
    {
      var composer =
        _scriptComposerReader
          .Get()
          .Single(item => item.ResponseId == @event.AggregateId);

      await _scriptComposerWriter
        .DeleteAsync(composer)
        .ConfigureAwait(false);
    }

    /// <summary>
    /// Looked up by the event's ComposerId rather than its aggregate id; the stored name becomes
    /// the name carried by the event.
    /// </summary>
    private async Task HandleAsync(ExperimentComposerAdded @event)
    {
      var composer =
        _scriptComposerReader
          .Get()
          .Single(item => item.ResponseId == @event.ComposerId);

      composer.Name = @event.ComposerName;

      await _scriptComposerWriter
        .UpsertAsync(composer)
        .ConfigureAwait(false);
    }

    /// <summary>
    /// Appends " - Copy" unless the source is an experiment composer, then tries names until none
    /// clashes. For example, with A - Copy and A - Copy (2) both taken, the result for A is A -
    /// Copy (3). The counter is raised before its first use, so no " (1)" suffix ever appears.
    /// </summary>
    public string GenerateComposerName(
      string oldName,
      bool isExperimentComposer)
    {
      var newName = oldName + (isExperimentComposer ? string.Empty : " - Copy");

      var isFound = false;
      var counter = 1;
      var nameToQuery = newName;
      
      while (!isFound)
      {
        // Each attempt scans the whole name table. Experiment composers are not counted, so a name
        // held only by one of them is accepted.
        var allItemsWithSameName = _scriptComposerReader
          .Get()
          .Any(item => item.Name == nameToQuery && !item.IsExperimentComposer);

        if (allItemsWithSameName)
        {
          counter += 1;
          nameToQuery = $"{newName} ({counter})";
        }
        else
        {
          isFound = true;
        }
      }

      return nameToQuery;
    }
  }
}
