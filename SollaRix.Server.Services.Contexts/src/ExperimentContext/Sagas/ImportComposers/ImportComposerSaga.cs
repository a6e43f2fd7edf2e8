/*
 * Imports a composer from an exported file in two phases. The import command decodes and
 * deserializes the export and checks it. It rewrites the aggregate ids in the export string,
 * stores the pending import in a read model keyed by the command's CorrelationId, and asks for the
 * default graph column to be duplicated. When DuplicateGraphColumnFinished arrives with that
 * correlation id, the stored export is read back, adjusted to the new graph column and a free
 * composer name, persisted, and ImportComposerFinish is sent. The remaining event handlers keep
 * read models of existing composer names, the current default script and the default graph column
 * id, which the command path reads.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Import.AggregateExportImport;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateGraphColumns;
using MediatR;
using Microsoft.Extensions.Logging;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ImportComposers;

/// <summary>
/// Acts both as the command handler that starts an import and as an event subscriber that completes
/// it once the graph column duplication has finished.
/// </summary>
public sealed class ImportComposerSaga : SagaBase, IHandleCommand<ImportComposer>
{
    private readonly IImportAggregate _importAggregate;
    private readonly ILogger<ImportComposerSaga> _logger;
    private readonly IHandleCommand<DuplicateGraphColumn> _duplicateGraphColumnHandler;
    private readonly IHandleCommand<ImportComposerFinish> _importComposerFinishHandler;
    private readonly IReadModelReader<ImportComposerSagaExistingComposerNames> _existingComposerNamesReader;
    private readonly IReadModelWriter<ImportComposerSagaExistingComposerNames> _existingComposerNamesWriter;
    private readonly IReadModelReader<ImportComposerSagaEntity> _entityReader;
    private readonly IReadModelWriter<ImportComposerSagaEntity> _entityWriter;
    private readonly IReadModelReader<ImportComposerSagaDefaultScript> _defaultScriptReader;
    private readonly IReadModelWriter<ImportComposerSagaDefaultScript> _defaultScriptWriter;
    private readonly IReadModelReader<DefaultGraphColumnId> _defaultGraphColumnIdReader;
    private readonly IReadModelWriter<DefaultGraphColumnId> _defaultGraphColumnIdWriter;
    /// <summary>
    /// Has a single slot, so only one ImportComposer command is processed at a time; it is released
    /// in the outer finally on every return and exception path.
    /// </summary>
    private readonly SemaphoreSlim _commandHandler = new(1, 1);

    public ImportComposerSaga(
        IImportAggregate importAggregate,
        ILogger<ImportComposerSaga> logger,
        ICatchupSubscriptionHandler subscription,
        IMediator mediator,
        SagaSettings settings,
        IAggregatePositionRepository<ImportComposerSaga> position,
        IHandleCommand<DuplicateGraphColumn> duplicateGraphColumnHandler,
        IHandleCommand<ImportComposerFinish> importComposerFinishHandler,
        IReadModelReader<ImportComposerSagaExistingComposerNames> existingComposerNamesReader,
        IReadModelWriter<ImportComposerSagaExistingComposerNames> existingComposerNamesWriter,
        IReadModelReader<ImportComposerSagaEntity> entityReader,
        IReadModelWriter<ImportComposerSagaEntity> entityWriter,
        IReadModelReader<ImportComposerSagaDefaultScript> defaultScriptReader,
        IReadModelWriter<ImportComposerSagaDefaultScript> defaultScriptWriter,
        IReadModelReader<DefaultGraphColumnId> defaultGraphColumnIdReader,
        IReadModelWriter<DefaultGraphColumnId> defaultGraphColumnIdWriter
        )
        : base(subscription, logger, mediator, settings)
    {
        _importAggregate = importAggregate;
        _logger = logger;
        _duplicateGraphColumnHandler = duplicateGraphColumnHandler;
        _importComposerFinishHandler = importComposerFinishHandler;
        _existingComposerNamesReader = existingComposerNamesReader;
        _existingComposerNamesWriter = existingComposerNamesWriter;
        _entityReader = entityReader;
        _entityWriter = entityWriter;
        _defaultScriptReader = defaultScriptReader;
        _defaultScriptWriter = defaultScriptWriter;
        _defaultGraphColumnIdReader = defaultGraphColumnIdReader;
        _defaultGraphColumnIdWriter = defaultGraphColumnIdWriter;
        // Subscribes the saga to the events of the composer, graph column and script aggregates,
        // with its progress tracked through the given position repository.
        Register(position, new ProjectionSettings(new List<Type>
        {
            typeof(ComposerAggregate),
            typeof(GraphColumnAggregate),
            typeof(ScriptAggregate)
        }, typeof(ImportComposerSaga)));
        subscription.RegisterEventHandler<StandardComposerCreated>(HandleAsync);
        subscription.RegisterEventHandler<DefaultComposerCreated>(HandleAsync);
        subscription.RegisterEventHandler<ComposerRenamed>(HandleAsync);
        subscription.RegisterEventHandler<ComposerDeleted>(HandleAsync);
        subscription.RegisterEventHandler<GraphColumnCreated>(HandleAsync);
        subscription.RegisterEventHandler<DuplicateGraphColumnFinished>(HandleAsync);
        subscription.RegisterEventHandler<IsDefaultScriptForComposer>(HandleAsync);
        subscription.RegisterEventHandler<ScriptBodyChanged>(HandleAsync);
    }

    public async Task<CommandResult> HandleAsync(ImportComposer command)
    {
        try
        {
            await _commandHandler.WaitAsync().ConfigureAwait(false);
            _logger.LogInformation("Importing composer {AggregateId}", command.AggregateId);

            // Validation errors already attached to the command end the import before the file is
            // touched; because this is inside the outer try, the semaphore is still released.
            if (command.ValidationResult.Any(item => item.Severity == ValidationErrorEnumeration.Error))
            {
                return command.ToUnsuccessfulCommandResult(_logger);
            }

            // Starts out unsuccessful and is set to successful only after the duplicate request
            // succeeds; the catch block below reports failures through this same object.
            var result = new CommandResult
            {
                AggregateId = command.AggregateId,
                ValidationResults = new List<ValidationResult>(),
                VersionNumber = 0,
                IsSuccessful = false
            };
            try
            {
                var exportString = await _importAggregate.DecodeAsync(command.File).ConfigureAwait(false);
                var definitions = await _importAggregate.DeserializeAsync(exportString).ConfigureAwait(false);
                var events = definitions.Definitions.SelectMany(item => item.Events).ToList();
                _logger.LogTrace("Importing composer events: {Events}", events);

                // SingleOrDefault also throws when the file holds more than one IComposerCreated
                // event, and that exception is reported by the catch below as ImportComposer-01.
                var composerCreated = events.OfType<IComposerCreated>().SingleOrDefault();

                if (composerCreated == null)
                {
                    throw new ArgumentException("There must be a IComposerCreated event in the File.");
                }

                // The IsDefaultScriptForComposer handler clears this read model before writing, so
                // it holds at most one row. A missing row is reported as ImportComposerSaga_1
                // rather than through the exception path.
                var script = _defaultScriptReader.Get().SingleOrDefault();
                if (script is null)
                {
                    command.ValidationResult = command.ValidationResult.Append(new ValidationResult
                    {
                        ErrorCode = "ImportComposerSaga_1",
                        Severity = ValidationErrorEnumeration.Error,
                        PropertyName = "DefaultScript",
                        ErrorMessage = "No Default Script found."
                    });
                    return command.ToUnsuccessfulCommandResult(_logger);
                }

                // Only version 1 is accepted, and this check runs only after deserialization has
                // already succeeded.
                if (definitions.ExportDefinitionVersion != 1)
                {
                    throw new ArgumentException("ExportDefinitionVersion unknown");
                }

                // Every non-composer aggregate gets a fresh id, and the single composer definition
                // is mapped to the command's AggregateId. Single throws unless exactly one
                // composer definition exists, and ToDictionary/Add throw on duplicate ids.
                var guidTranslation = definitions.Definitions.Where(item => item.Type != typeof(ComposerAggregate))
                    .ToDictionary(definition => definition.AggregateId, _ => Guid.NewGuid());
                guidTranslation.Add(definitions.Definitions.Single(item => item.Type == typeof(ComposerAggregate)).AggregateId, command.AggregateId);
                foreach (var (old, gon) in guidTranslation)
                {
                    // The ids are replaced textually in the serialized export, so every reference
                    // is rewritten, not just the definition id. For example, a script id that
                    // appears both in its own definition and inside a composer event becomes the
                    // same new GUID in both places.
                    exportString = exportString.Replace(old.ToString(), gon.ToString());
                }

                // Single throws if no default graph column has been recorded yet; the catch turns
                // that into an ImportComposer-01 failure.
                var defaultGraphColumnId = _defaultGraphColumnIdReader.Get().Single().ResponseId;
                var duplicateGraphColumnId = Guid.NewGuid();
                // Stored before the duplicate command is sent so that the
                // DuplicateGraphColumnFinished handler can find it by correlation id. It keeps the
                // rewritten export string, the new graph column id, the script type and the
                // current default script body for the second phase.
                await _entityWriter.UpsertAsync(new ImportComposerSagaEntity(command.CorrelationId, 0, command.AggregateId, duplicateGraphColumnId, exportString, composerCreated.ScriptType,script.Body)).ConfigureAwait(false);

                // Copies the default graph column under the pre-chosen id; the imported composer
                // is later pointed at that copy.
                var duplicateCommandResult = await _duplicateGraphColumnHandler.HandleAsync(new DuplicateGraphColumn
                {
                    AggregateId = defaultGraphColumnId,
                    DuplicateGraphColumnId = duplicateGraphColumnId,
                    CorrelationId = command.CorrelationId,
                    IgnoreConcurrency = true
                }).ConfigureAwait(false);

                if (!duplicateCommandResult.IsSuccessful)
                {
                    // A failed duplication returns that command's own result as it stands.
                    return duplicateCommandResult;
                }

                result.IsSuccessful = true;
            }
            catch (Exception exception)
            {
                // Any exception from decoding, deserializing, checking or id rewriting becomes one
                // validation result carrying the exception message, against the property "File".
                _logger.LogError(exception, "Cannot import Composer");
                result.ValidationResults.Add(new ValidationResult
                {
                    Severity = ValidationErrorEnumeration.Error,
                    ErrorCode = "ImportComposer-01",
                    ErrorMessage = exception.Message,
                    PropertyName = "File"
                });
                result.IsSuccessful = false;
            }
            return result;
        }
        finally
        {
            _commandHandler.Release();
        }
    }
    /// <summary>
    /// Second phase of the import, run when the graph column copy exists.
    /// </summary>
    private async Task HandleAsync(DuplicateGraphColumnFinished @event)
    {
        // Events replayed while a restore is running are skipped, so past imports are not
        // completed again.
        if (RestoreRunning) return;
        // Only duplications started by this saga have a matching entity; any other
        // DuplicateGraphColumnFinished event leaves at the next line.
        var entity = _entityReader.Get().SingleOrDefault(item => item.ResponseId == @event.CorrelationId);

        if (entity is null) return;
        // Deserializes the stored export, which already carries the translated ids.
        var definitionList = await _importAggregate.DeserializeAsync(entity.ExportString).ConfigureAwait(false);
        // For composer-type scripts, the imported script body is replaced by the default script
        // body captured when the command ran.
        if (entity.ScriptType == ScriptTypeEnum.Composer)
        {
            var composerCreated = definitionList.Definitions.SelectMany(item => item.Events).OfType<IComposerCreated>().Single();
            composerCreated.Script.Body = entity.DefaultScriptBody;
        }
        // The events must be modified before persisting, because PersistExportStringAsync writes
        // the definitions in their current state.
        ModifyComposerEvents(entity.DuplicateGraphColumnId, definitionList);
        await PersistExportStringAsync(new CommandBase
        {
            AggregateId = entity.AggregateId,
            CorrelationId = entity.ResponseId,
        }, definitionList).ConfigureAwait(false);
        await _importComposerFinishHandler.HandleAsync(new ImportComposerFinish
        {
            AggregateId = entity.AggregateId,
            CorrelationId = entity.ResponseId,
            IgnoreConcurrency = true
        }).ConfigureAwait(false);

        // Removing the entity after the finish command means a repeated finished event for this
        // correlation id finds nothing and returns.
        await _entityWriter.DeleteAsync(entity).ConfigureAwait(false);
        _logger.LogInformation("Import Composer {ComposerId} finished", entity.AggregateId);
    }

    /// <summary>
    /// The first pass re-stamps every event of the composer definition and follows created and
    /// renamed events in order, so the name that survives is the one the composer ended up with.
    /// "composer" is used if no such event exists. The second pass writes the free name into every
    /// name-carrying event, so replaying them yields that name.
    /// </summary>
    private void ChangeNameIfNecessary(ICommunicationObject command, AggregateExportDefinition exportDefinition)
    {
        var name = "composer";
        foreach (var aggregateEvent in exportDefinition.Events)
        {
            ChangeEventBasics(command, aggregateEvent);
            name = aggregateEvent switch
            {
                ComposerRenamed renamed => renamed.Name,
                IComposerCreated created => created.Name,
                _ => name
            };
        }

        name = FindName(name);
        foreach (var aggregateEvent in exportDefinition.Events)
        {
            switch (aggregateEvent)
            {
                case ComposerRenamed renamed:
                    renamed.Name = name;
                    break;
                case IComposerCreated created:
                    created.Name = name;
                    break;
            }
        }
    }
    /// <summary>
    /// Gives the event a new id and the current time, ties it to the importing command's
    /// correlation id, and moves it onto the command's aggregate while keeping its type name.
    /// </summary>
    private static void ChangeEventBasics(ICommunicationObject command, IAggregateEvent @event)
    {
        @event.CorrelationId = command.CorrelationId;
        @event.Created = DateTimeOffset.Now;
        @event.EventId = Guid.NewGuid();
        @event.Identification = new AggregateIdentification(command.AggregateId, @event.Identification.TypeName);
    }
    /// <summary>
    /// Appends a counter until no non-experiment composer has the name; the read model is queried
    /// on each pass.
    /// </summary>
    private string FindName(string name)
    {
        var continueSearching = true;
        var nameToQuery = name; var counter = 1;
        while (continueSearching)
        {

            // Experiment composers are ignored, so an imported composer may share a name with one
            // of them.
            if (_existingComposerNamesReader.Get().Any(item => item.Name == nameToQuery && (item.IsExperimentComposer == false)))
            {
                // The counter is incremented before use, so the first alternative is numbered 2.
                // Example: with "Mix" and "Mix (2)" both taken, the passes try "Mix", then "Mix
                // (2)", then return "Mix (3)".
                nameToQuery = $"{name} ({counter += 1})";
            }
            else
            {
                continueSearching = false;
            }
        }

        return nameToQuery;
    }
    #region PersistAggregate
    /// <summary>
    /// Persists each definition under its own aggregate id; only export version 1 writes anything.
    /// </summary>
    private async Task PersistExportStringAsync(ICommunicationObject command, AggregateExportDefinitionList definitionList)
    {

        if (definitionList.ExportDefinitionVersion == 1)
        {
            foreach (var definition in definitionList.Definitions)
            {
                //Change Name
                if (definition.Type == typeof(ComposerAggregate))
                {
                    // Only the composer definition is renamed and re-stamped; other definitions
                    // keep their events' basics as exported.
                    ChangeNameIfNecessary(command, definition);
                }
                await _importAggregate.PersistAsync(definition.AggregateId, definition).ConfigureAwait(false);
            }
        }
    }


    #endregion
    /// <summary>
    /// The ifs are separate because a single event may implement several of these interfaces and
    /// each applicable change must be made.
    /// </summary>
    private void ModifyComposerEvents(Guid graphColumnId, AggregateExportDefinitionList definitionList)
    {
        foreach (var evt in definitionList.Definitions.SelectMany(item => item.Events))
        {
            if (evt is GraphColumnAdded gca)
            {
                gca.GraphColumnId = graphColumnId;
            }

            if (evt is IComposerCreated cc)
            {
                // The imported composer's script refers to the duplicated graph column instead of
                // the one in the file.
                cc.Script.GraphColumnId = graphColumnId;
            }
            if (evt is IExperimentId ei)
            {
                // Experiment and cell group links are cleared to Guid.Empty, and the composer is
                // marked as not belonging to an experiment.
                ei.ExperimentId = Guid.Empty;
            }
            if (evt is ICellGroupId cgi)
            {
                cgi.CellGroupId = Guid.Empty;
            }
            if (evt is IIsExperimentComposer isExperimentComposer)
            {
                isExperimentComposer.IsExperimentComposer = false;
            }
        }
    }
    #region Event-Handlers
    private async Task HandleAsync(IsDefaultScriptForComposer @event)
    {
        // Clearing before the upsert keeps at most one default script row, the one named by the
        // latest event.
        await _defaultScriptWriter.DeleteAllAsync().ConfigureAwait(false);
        await _defaultScriptWriter.UpsertAsync(new ImportComposerSagaDefaultScript(
            @event.AggregateId, 
            0, 
            @event.Body)).ConfigureAwait(false);
    }
    private async Task HandleAsync(ScriptBodyChanged @event)
    {
        // Only a body change to the script currently recorded as default is tracked; changes to
        // other scripts are ignored.
        var item = _defaultScriptReader.Get().SingleOrDefault(item => item.ResponseId == @event.AggregateId);
        if (item is null)
        {
            return;
        }

        item.Body = @event.Body;
        await _defaultScriptWriter.UpsertAsync(item).ConfigureAwait(false);
    }
    private async Task HandleAsync(ComposerDeleted @event)
    {
        // Single throws if the deleted composer has no name row.
        var item = _existingComposerNamesReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        await _existingComposerNamesWriter.DeleteAsync(item).ConfigureAwait(false);
    }
    private async Task HandleAsync(ComposerRenamed @event)
    {
        var item = _existingComposerNamesReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        // Keeps the stored name current so FindName checks against the latest names.
        item.Name = @event.Name;
        await _existingComposerNamesWriter.UpsertAsync(item).ConfigureAwait(false);
    }
    private async Task HandleAsync(StandardComposerCreated @event)
    {
        // The IsExperimentComposer flag is kept because FindName counts only non-experiment
        // composers as taken.
        await _existingComposerNamesWriter.UpsertAsync(new ImportComposerSagaExistingComposerNames(@event.AggregateId, @event.VersionNumber, @event.Name, @event.IsExperimentComposer)).ConfigureAwait(false);
    }
    /// <summary>
    /// Default composers are recorded the same way, so their names also count as taken.
    /// </summary>
    private async Task HandleAsync(DefaultComposerCreated @event)
    {
        await _existingComposerNamesWriter.UpsertAsync(new ImportComposerSagaExistingComposerNames(@event.AggregateId, @event.VersionNumber, @event.Name, @event.IsExperimentComposer)).ConfigureAwait(false);
    }
    private async Task HandleAsync(GraphColumnCreated @event)
    {
        // Only the default graph column is tracked; it replaces any previously stored id, so the
        // read model holds at most one row.
        if (!@event.IsDefaultGraphColumn) return;
        await _defaultGraphColumnIdWriter.DeleteAllAsync().ConfigureAwait(false);
        await _defaultGraphColumnIdWriter.UpsertAsync(new DefaultGraphColumnId(@event.AggregateId, 0)).ConfigureAwait(false);
    }
    #endregion
}
