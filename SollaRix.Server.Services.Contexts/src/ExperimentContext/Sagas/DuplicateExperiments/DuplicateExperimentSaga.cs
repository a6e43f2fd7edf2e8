/*
 * Duplicates an experiment definition in stages. A DuplicateExperiment command copies the source
 * aggregate's event stream with rewrites per event type, then re-adds composers, then re-adds
 * usable test cells, then finishes. During the copy, cell groups get new ids through a local
 * mapping, and the name and a "Ref N" reference id come from the command and a stored counter.
 * Composer events are collected instead of copied, and most run, assembly and test-cell events
 * become NullEvent. When composers exist, a saga entity holding the group mapping is stored and an
 * AddComposerToExperiment command is sent; the AddComposerToExperimentFinished event later
 * triggers the test-cell step. Subscribed test-cell and experiment events keep the read models for
 * test-cell usability, experiment names and the counter current.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Experiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.CreateCellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.AddComposerToExperiments;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateExperiments;

/// <summary>
/// Handles the DuplicateExperiment command directly, and also acts as a saga over composer,
/// test-cell and experiment-definition events, reacting to the ones registered in the constructor.
/// </summary>
public class DuplicateExperimentSaga : SagaBase, IHandleCommand<DuplicateExperiment>
{
    /// <summary>
    /// A single-slot semaphore, so one DuplicateExperiment command runs at a time on this instance;
    /// it is released in the finally block of HandleAsync.
    /// </summary>
    private readonly SemaphoreSlim _commandHandler = new(1, 1);
    private readonly ILogger<DuplicateExperimentSaga> _logger;
    private readonly IAggregateRepository _repository;
    /// <summary>
    /// Pending duplications waiting for their composers to be added, each carrying the old-to-new
    /// cell group mapping needed by the test-cell step.
    /// </summary>
    private readonly IReadModelReader<DuplicateExperimentSagaEntity> _entityReader;
    private readonly IReadModelWriter<DuplicateExperimentSagaEntity> _entityWriter;
    private readonly IHandleCommand<ChangeCellGroupNumberOfCells> _changeNumberOfCellsHandler;
    private readonly IHandleCommand<DuplicateExperimentFinish> _duplicateExperimentFinishHandler;
    /// <summary>
    /// One row per time a test cell was started in an experiment's cell group, with flags that
    /// these handlers update as the cell is inserted, removed, disassembled or released; the
    /// test-cell step reads only rows whose CanBeUsed is true.
    /// </summary>
    private readonly IReadModelReader<AddTestCellsToDuplicateCellGroup> _addDuplicateTestCellReader;
    private readonly IReadModelWriter<AddTestCellsToDuplicateCellGroup> _addDuplicateTestCellWriter;
    private readonly IReadModelReader<DuplicateExperimentSagaExperiment> _experimentReader;
    private readonly IReadModelWriter<DuplicateExperimentSagaExperiment> _experimentWriter;
    /// <summary>
    /// A single-row counter whose value forms the reference id of each duplicate; every read uses
    /// Single(), so exactly one row must exist.
    /// </summary>
    private readonly IReadModelReader<DuplicateExperimentSagaExperimentCounter> _experimentCounterReader;
    private readonly IReadModelWriter<DuplicateExperimentSagaExperimentCounter> _experimentCounterWriter;
    private readonly IHandleCommand<AddComposerToExperiment> _addComposerHandler;
    /// <summary>
    /// Prefixed to the counter value, so a counter of 7 gives the reference id "Ref 7".
    /// </summary>
    private const String RefIdPrefix = "Ref ";

    public DuplicateExperimentSaga(ICatchupSubscriptionHandler subscription, ILogger<DuplicateExperimentSaga> logger, IMediator mediator, IAggregatePositionRepository<DuplicateExperimentSaga> position,
        IAggregateRepository repository,
        IReadModelReader<DuplicateExperimentSagaEntity> entityReader,
        IReadModelWriter<DuplicateExperimentSagaEntity> entityWriter,
        IHandleCommand<ChangeCellGroupNumberOfCells> changeNumberOfCellsHandler,
        IHandleCommand<DuplicateExperimentFinish> duplicateExperimentFinishHandler,
        IReadModelReader<AddTestCellsToDuplicateCellGroup> addDuplicateTestCellReader,
        IReadModelWriter<AddTestCellsToDuplicateCellGroup> addDuplicateTestCellWriter,
        IReadModelReader<DuplicateExperimentSagaExperiment> experimentReader,
        IReadModelWriter<DuplicateExperimentSagaExperiment> experimentWriter,
        IReadModelReader<DuplicateExperimentSagaExperimentCounter> experimentCounterReader,
        IReadModelWriter<DuplicateExperimentSagaExperimentCounter> experimentCounterWriter,
        IHandleCommand<AddComposerToExperiment> addComposerHandler,
        SagaSettings settings) : base(subscription, logger, mediator, settings)
    {
        _logger = logger;
        this._repository = repository;
        _entityReader = entityReader;
        _entityWriter = entityWriter;
        _changeNumberOfCellsHandler = changeNumberOfCellsHandler;
        _duplicateExperimentFinishHandler = duplicateExperimentFinishHandler;
        _addDuplicateTestCellReader = addDuplicateTestCellReader;
        _addDuplicateTestCellWriter = addDuplicateTestCellWriter;
        _experimentReader = experimentReader;
        _experimentWriter = experimentWriter;
        _experimentCounterReader = experimentCounterReader;
        _experimentCounterWriter = experimentCounterWriter;
        _addComposerHandler = addComposerHandler;
        // Subscribes this saga to events from the composer, test-cell and experiment-definition
        // aggregates, tracking its position through the given repository.
        Register<DuplicateExperimentSaga>(position, new ProjectionSettings(new List<Type>
        {
            typeof(Aggregates.Composer.Aggregate.ComposerAggregate),
            typeof(Aggregates.TestCells.Aggregate.TestCellAggregate),
            typeof(Aggregates.ExperimentDefinitions.Aggregate.ExperimentDefinitionAggregate)
        }, typeof(DuplicateExperimentSaga)));

        // Seeds the single counter row when none exists yet, because the Single() calls in the
        // command and ExperimentCreated handlers throw on an empty table.
        if (!_experimentCounterReader.Get().Any())
        {
            _experimentCounterWriter.UpsertAsync(new DuplicateExperimentSagaExperimentCounter(Guid.NewGuid(), 0, 1));
        }

        // Each registration routes one event type to the private HandleAsync overload with the
        // matching parameter type.
        subscription.RegisterEventHandler<Aggregates.Composer.Events.Composer.AddComposerToExperimentFinished>(HandleAsync);
        subscription.RegisterEventHandler<Aggregates.ExperimentDefinitions.Events.CellsAssembly.ExperimentTestCellToCellGroupAdded>(HandleAsync);
        subscription.RegisterEventHandler<Aggregates.ExperimentDefinitions.Events.CellsAssembly.ExperimentTestCellFromCellGroupRemoved>(HandleAsync);
        subscription.RegisterEventHandler<Aggregates.ExperimentDefinitions.Events.CellGroup.CellGroupDeleted>(HandleAsync);
        subscription.RegisterEventHandler<Aggregates.ExperimentDefinitions.Events.Experiment.ExperimentCreated>(HandleAsync);
        subscription.RegisterEventHandler<Aggregates.ExperimentDefinitions.Events.Experiment.ExperimentRenamed>(HandleAsync);
        subscription.RegisterEventHandler<Aggregates.ExperimentDefinitions.Events.Experiment.ExperimentDeleted>(HandleAsync);
        subscription.RegisterEventHandler<Aggregates.TestCells.Events.TestCellInExperiment.TestCellExperimentStarted>(HandleAsync);
        subscription.RegisterEventHandler<Aggregates.TestCells.Events.TestCellInExperiment.TestCellExperimentStopped>(HandleAsync);
        subscription.RegisterEventHandler<Aggregates.TestCells.Events.TestCell.TestCellDisassembled>(HandleAsync);
        subscription.RegisterEventHandler<Aggregates.TestCells.Events.TestCell.TestCellDeleted>(HandleAsync);
        subscription.RegisterEventHandler<Aggregates.TestCells.Events.TestCell.TestCellRemoved>(HandleAsync);
        subscription.RegisterEventHandler<Aggregates.TestCells.Events.TestCell.TestCellInserted>(HandleAsync);
    }

    public async Task<CommandResult> HandleAsync(DuplicateExperiment command)
    {
        try
        {
            // Waiting happens inside the try block, so the finally block always releases the slot
            // once the command handling ends.
            await _commandHandler.WaitAsync().ConfigureAwait(false);

            // A command that already carries an error-severity validation result is rejected
            // before anything is copied or written.
            if (command.ValidationResult.Any(item => item.Severity == ValidationErrorEnumeration.Error))
            {
                return command.ToUnsuccessfulCommandResult(_logger);
            }

            _logger.LogTrace("Executing {@Command}", command);
            _logger.LogInformation("Duplicating Experiment {Source} to {Destination}", command.AggregateId, command.DuplicateExperimentId);

            // These two collections are filled by the rewrite lambdas below as CopyAsync feeds
            // them events; their contents afterwards drive the composer and test-cell steps.
            var listOfComposersToAdd = new List<ComposerToAdd>();
            var cellGroupMapping = new Dictionary<Guid, Guid>();

            // Taken from the counter before the copy; the counter itself only advances in the
            // ExperimentCreated event handler.
            var refId = RefIdPrefix + _experimentCounterReader.Get().Single().ExperimentCounter;

            // Rewrites keyed by event type. Most lambdas either patch the event and return it or
            // return a NullEvent in its place, so run history, assignments and test-cell state are
            // not carried into the duplicate.
            var eventHandlers = new Dictionary<Type, Func<IAggregateEvent, IAggregateEvent>>
            {
                { typeof(IAggregateEvent), aggregateEvent => { aggregateEvent.CorrelationId = command.CorrelationId; return aggregateEvent; } },
                { typeof(Aggregates.ExperimentDefinitions.Events.ICellGroupId), @event =>
                    {
                        // Redirects the event to the new cell group when its source group has
                        // already been mapped, and otherwise leaves the id unchanged.
                        var modifiedEvent = (Aggregates.ExperimentDefinitions.Events.ICellGroupId) @event;
                        if (cellGroupMapping.ContainsKey(modifiedEvent.CellGroupId))
                        {
                            modifiedEvent.CellGroupId = cellGroupMapping[modifiedEvent.CellGroupId];
                        }
                        return modifiedEvent;
                    }
                },
                { typeof(Aggregates.ExperimentDefinitions.Events.CellGroup.CellGroupCreated), @event =>
                    {
                        // Gives each source cell group a fresh id and records the pair;
                        // Dictionary.Add throws if the same source group id is created twice in
                        // one copy.
                        var modifiedEvent = (Aggregates.ExperimentDefinitions.Events.CellGroup.CellGroupCreated) @event;
                        var newCellGroupId = Guid.NewGuid();
                        cellGroupMapping.Add(modifiedEvent.CellGroupId, newCellGroupId);
                        modifiedEvent.CellGroupId = cellGroupMapping[modifiedEvent.CellGroupId];
                        return modifiedEvent;
                    }
                },
                { typeof(Aggregates.ExperimentDefinitions.Events.Experiment.ExperimentCreated), @event =>
                    {
                        var modifiedEvent = (Aggregates.ExperimentDefinitions.Events.Experiment.ExperimentCreated) @event;
                        // The duplicate takes its name from the command and its reference id from
                        // the counter, whatever the source's own values were.
                        modifiedEvent.Name = command.Name;
                        modifiedEvent.RefId = refId;
                        return modifiedEvent;
                    }
                },
                { typeof(Aggregates.ExperimentDefinitions.Events.Experiment.ExperimentRenamed), _ => new NullEvent() },
                { typeof(Aggregates.ExperimentDefinitions.Events.Experiment.ExperimentRefIdChanged), _ => new NullEvent() },
                { typeof(Aggregates.ExperimentDefinitions.Events.Composer.ExperimentComposerAdded), @event =>
                    {
                        // Composers are not copied as events. Each one is recorded with its new
                        // cell group and a fresh composer id, to be added after the copy. The
                        // indexer throws KeyNotFoundException unless the group's CellGroupCreated
                        // came earlier in the stream.
                        var modifiedEvent = (Aggregates.ExperimentDefinitions.Events.Composer.ExperimentComposerAdded) @event;
                        var cellGroupId = cellGroupMapping[modifiedEvent.CellGroupId];
                        listOfComposersToAdd.Add(new ComposerToAdd(modifiedEvent.ComposerId, cellGroupId, Guid.NewGuid(), modifiedEvent.PositionInList, modifiedEvent.ComposerName));
                        return new NullEvent();
                    }
                },
                { typeof(Aggregates.ExperimentDefinitions.Events.Composer.ProgressPossibleChanged), _ => new NullEvent() },
                { typeof(Aggregates.ExperimentDefinitions.Events.Composer.ComposerCompletedChanged), _ => new NullEvent() },
                { typeof(Aggregates.ExperimentDefinitions.Events.Composer.ExecutionOrderChanged), @event =>
                    {
                        // Updates the recorded composer's execution order. Single() throws if no
                        // recorded composer, or more than one, matches the composer and its mapped
                        // cell group.
                        var modifiedEvent = (Aggregates.ExperimentDefinitions.Events.Composer.ExecutionOrderChanged) @event;
                        var cellGroup = cellGroupMapping[modifiedEvent.CellGroupId];
                        listOfComposersToAdd.Single(item => item.ComposerId == modifiedEvent.ComposerId && item.CellGroupId == cellGroup).ExecutionOrder = modifiedEvent.PositionInList;
                        return new NullEvent();
                    }
                },
                { typeof(Aggregates.ExperimentDefinitions.Events.Composer.ExperimentComposerRemoved), @event =>
                    {
                        // Drops the recorded composer from the list. The entry passed in carries
                        // only the composer id and mapped cell group, with placeholder values for
                        // the other fields.
                        var modifiedEvent = (Aggregates.ExperimentDefinitions.Events.Composer.ExperimentComposerRemoved) @event;
                        var cellGroupId = cellGroupMapping[modifiedEvent.CellGroupId];
                        listOfComposersToAdd.Remove(new ComposerToAdd(modifiedEvent.ComposerId, cellGroupId, Guid.Empty, 0, String.Empty));
                        return new NullEvent();
                    }
                },
                { typeof(Aggregates.ExperimentDefinitions.Events.CellGroup.CellGroupStateChanged), @event =>
                    {
                        // Keeps the group state event but clears every completion flag, so each
                        // copied cell group starts with description, script, assembly and
                        // assignment marked incomplete.
                        var modifiedEvent = (Aggregates.ExperimentDefinitions.Events.CellGroup.CellGroupStateChanged) @event;
                        modifiedEvent.IsDescriptionComplete = false;
                        modifiedEvent.IsScriptComplete = false;
                        modifiedEvent.IsAssemblyComplete = false;
                        modifiedEvent.IsAssignmentComplete = false;
                        return modifiedEvent;
                    }
                },
                { typeof(Aggregates.ExperimentDefinitions.Events.CellGroup.CellGroupNumberOfCellsAdded), _ => new NullEvent() },
                { typeof(Aggregates.ExperimentDefinitions.Events.CellGroup.CellGroupNumberOfCellsRemoved), _ => new NullEvent() },
                { typeof(Aggregates.ExperimentDefinitions.Events.CellsAssembly.CellAdded), _ => new NullEvent() },
                { typeof(Aggregates.ExperimentDefinitions.Events.CellsAssembly.CellDeleted), _ => new NullEvent() },
                { typeof(Aggregates.ExperimentDefinitions.Events.CellsAssembly.CellElectrodeWeightChanged), _ => new NullEvent() },
                { typeof(Aggregates.ExperimentDefinitions.Events.Experiment.ExperimentStarted), _ => new NullEvent() },
                { typeof(Aggregates.ExperimentDefinitions.Events.Experiment.ExperimentStateChanged), _ => new NullEvent() },
                { typeof(Aggregates.ExperimentDefinitions.Events.CellsAssignment.CellAssigned), _ => new NullEvent() },
                { typeof(Aggregates.ExperimentDefinitions.Events.CellsAssignment.CellAssignmentRemoved), _ => new NullEvent() },
                { typeof(Aggregates.ExperimentDefinitions.Events.Experiment.DuplicateExperimentFinished), _ => new NullEvent() },
                { typeof(Aggregates.ExperimentDefinitions.Events.CellsAssembly.ExperimentTestCellToCellGroupAdded), _ => new NullEvent() },
                { typeof(Aggregates.ExperimentDefinitions.Events.CellsAssembly.ExperimentTestCellFromCellGroupRemoved), _ => new NullEvent() },
                { typeof(Aggregates.ExperimentDefinitions.Events.SyncExperimentTestCell.ExperimentTestCellInExperimentCreated), _ => new NullEvent() },
                { typeof(Aggregates.ExperimentDefinitions.Events.SyncExperimentTestCell.ExperimentTestCellStateChanged), _ => new NullEvent() },
                { typeof(Aggregates.ExperimentDefinitions.Events.SyncExperimentTestCell.ExperimentTestCellTagChanged), _ => new NullEvent() },
                { typeof(Aggregates.ExperimentDefinitions.Events.SyncExperimentTestCell.ExperimentTestCellDeleted), _ => new NullEvent() },
                { typeof(Aggregates.ExperimentDefinitions.Events.SyncExperimentTestCell.ExperimentTestCellDisassembled), _ => new NullEvent() },
                { typeof(Aggregates.ExperimentDefinitions.Events.CellGroup.ExperimentAvailableTestCellAdded), _ => new NullEvent() },
                { typeof(Aggregates.ExperimentDefinitions.Events.CellGroup.ExperimentAvailableTestCellRemoved), _ => new NullEvent() },
                { typeof(Aggregates.ExperimentDefinitions.Events.SyncExperimentTestCell.ExperimentTestCellStarted), _ => new NullEvent() },
                { typeof(Aggregates.ExperimentDefinitions.Events.SyncExperimentTestCell.ExperimentTestCellChannelRenamed), _ => new NullEvent() },
                { typeof(Aggregates.ExperimentDefinitions.Events.SyncExperimentTestCell.ExperimentTestCellRemoved), _ => new NullEvent() },
                { typeof(Aggregates.ExperimentDefinitions.Events.SyncExperimentTestCell.ExperimentTestCellInserted), _ => new NullEvent() },
                { typeof(Aggregates.ExperimentDefinitions.Events.Composer.ExperimentComposerRenamed), @event =>
                    {
                        // Carries a composer rename onto the recorded entry; the same Single()
                        // matching rule as for execution-order changes applies.
                        var modifiedEvent = (Aggregates.ExperimentDefinitions.Events.Composer.ExperimentComposerRenamed) @event;
                        var cellGroup = cellGroupMapping[modifiedEvent.CellGroupId];
                        listOfComposersToAdd.Single(item => item.ComposerId == modifiedEvent.ComposerId && item.CellGroupId == cellGroup).ComposerName = modifiedEvent.ComposerName;
                        return new NullEvent();
                    }
                },
                { typeof(Aggregates.ExperimentDefinitions.Events.CellGroup.CellGroupCellProcessingFinished), _ => new NullEvent() },
                { typeof(Aggregates.ExperimentDefinitions.Events.SyncExperimentTestCell.CreateCellGroupCommandFinished), _ => new NullEvent() },
                { typeof(Aggregates.ExperimentDefinitions.Events.SyncExperimentTestCell.ChangeNumberOfCellsCommandFinished), _ => new NullEvent() },
                { typeof(Aggregates.ExperimentDefinitions.Events.CellGroup.CellGroupCapabilitiesChanged), _ => new NullEvent() },
                { typeof(Aggregates.ExperimentDefinitions.Events.Composer.CustomScriptUpdated), _ => new NullEvent() }
            };

            // Copies the source aggregate's stream into the duplicate id, passing each event
            // through the rewrites above.
            var copyExperimentResult = await _repository.CopyAsync<Aggregates.ExperimentDefinitions.Aggregate.ExperimentDefinitionAggregate>(command.AggregateId, command.DuplicateExperimentId,
                eventHandlers).ConfigureAwait(false);

            if (!copyExperimentResult.IsSuccessful)
            {
                // Copy exceptions are turned into the command's validation results, and the
                // duplicate id is reported in the failure result.
                command.ValidationResult = copyExperimentResult.Exceptions.Select(item => item.ToValidationFailure().ToValidationResult()).ToList();
                return command.ToUnsuccessfulCommandResult(Logger, command.DuplicateExperimentId);
            }

            // Sorts composers by execution order, ascending. For recorded orders 2, 0, 1 the list
            // sent is the one at order 0, then 1, then 2.
            var orderedComposerList = listOfComposersToAdd.OrderBy(item => item.ExecutionOrder).Select(item => new AddComposerToExperimentEntity
            {
                Name = item.ComposerName,
                CellGroupId = item.CellGroupId,
                ComposerId = item.ComposerId,
                NewComposerId = item.NewComposerId
            }).ToList();

            // Without composers no AddComposerToExperimentFinished event arrives for this
            // duplicate, so it is finished here and no test cells are re-added.
            if (!orderedComposerList.Any())
            {
                await _duplicateExperimentFinishHandler.HandleAsync(new DuplicateExperimentFinish
                {
                    AggregateId = command.DuplicateExperimentId,
                    IgnoreConcurrency = true,
                    CorrelationId = command.CorrelationId
                }).ConfigureAwait(false);

                return new CommandResult
                {
                    AggregateId = command.DuplicateExperimentId,
                    IsSuccessful = copyExperimentResult.IsSuccessful,
                    ValidationResults = new List<ValidationResult>(copyExperimentResult.Exceptions.Select(item => item.ToValidationFailure().ToValidationResult())),
                    VersionNumber = copyExperimentResult.NextVersionNumber
                };
            }

            // The last composer in execution order supplies the key for the pending saga entity,
            // and the same new id is sent as the command's CorrelationId. The finished-event
            // handler finds the entity by matching that value.
            var lastComposer = orderedComposerList.Last();
            // The entity is written before the command is sent, so it already exists when the
            // finished event is handled.
            await _entityWriter.UpsertAsync(new DuplicateExperimentSagaEntity(lastComposer.NewComposerId, 0, command.AggregateId, command.DuplicateExperimentId, cellGroupMapping)).ConfigureAwait(false);
            var entry = await _addComposerHandler.HandleAsync(new AddComposerToExperiment
            {
                AggregateId = command.DuplicateExperimentId,
                CorrelationId = lastComposer.NewComposerId,
                IgnoreConcurrency = true,
                ComposerList = orderedComposerList
            }).ConfigureAwait(false);

            // A failed composer step reports its own validation results, with the version number
            // from the copy.
            if (!entry.IsSuccessful)
            {
                return new CommandResult
                {
                    AggregateId = command.DuplicateExperimentId,
                    IsSuccessful = entry.IsSuccessful,
                    ValidationResults = entry.ValidationResults,
                    VersionNumber = copyExperimentResult.NextVersionNumber
                };
            }

            return new CommandResult
            {
                AggregateId = command.DuplicateExperimentId,
                IsSuccessful = copyExperimentResult.IsSuccessful,
                ValidationResults = new List<ValidationResult>(copyExperimentResult.Exceptions.Select(item => item.ToValidationFailure().ToValidationResult())),
                VersionNumber = copyExperimentResult.NextVersionNumber
            };
        }
        finally
        {
            _commandHandler.Release();
        }
    }

    /// <summary>
    /// Continues a duplication once its composers have been added, by re-adding the source
    /// experiment's usable test cells and then deleting the pending entity.
    /// </summary>
    private async Task HandleAsync(Aggregates.Composer.Events.Composer.AddComposerToExperimentFinished @event)
    {
        // While the base class reports a restore in progress, this event sends no commands.
        if (RestoreRunning)
        {
            return;
        }

        // Events whose CorrelationId matches no pending entity belong to other flows and are
        // ignored; SingleOrDefault throws if two entities share the id.
        var entity = _entityReader.Get().SingleOrDefault(item => item.ResponseId == @event.CorrelationId);
        if (entity == null)
        {
            return;
        }

        await AddTestCellsToExperimentAsync(@event, entity.OldExperimentId, entity.DuplicateExperimentId, entity.CellGroupMapping, entity.ResponseId).ConfigureAwait(false);
        await _entityWriter.DeleteAsync(entity).ConfigureAwait(false);
    }

    /// <summary>
    /// Sends one ChangeCellGroupNumberOfCells command to the duplicate for each source cell group
    /// that has usable test cells, or a DuplicateExperimentFinish when there are none.
    /// </summary>
    private async Task AddTestCellsToExperimentAsync(ICommunicationObject lastCommunicationObject, Guid experimentId, Guid duplicateExperimentId, IReadOnlyDictionary<Guid, Guid> cellGroupMapping,
        Guid correlationId)
    {
        _logger.LogDebug("cellGroupMapping: {Mapping}", cellGroupMapping);
        // Rows are materialised before the CanBeUsed filter, then grouped by source cell group in
        // order of first appearance.
        var cellGroups = _addDuplicateTestCellReader.Get().Where(item => item.ExperimentId == experimentId).ToList().Where(item => item.CanBeUsed)
            .GroupBy(item => item.CellGroupId, (cellGroupId, groups) => new { cellGroupId, groups }).ToList();

        var lastTestCellId = Guid.Empty;

        // Only the command for the last group gets CopyExperimentFinish set. With groups A and B,
        // A's command carries false and B's carries true.
        var lastCellGroupId = cellGroups.LastOrDefault()?.cellGroupId ?? Guid.Empty;

        foreach (var item in cellGroups)
        {
            _logger.LogDebug("Adding TestCells {TestCells} to CellGroup {CellGroup}", item.groups.Select(item => item.TestCellId).ToList(), cellGroupMapping[item.cellGroupId]);
            // Grouping never yields an empty group, so Last() below always finds an element.
            var listOfTestCells = item.groups.Select(item => new IdHash { Id = item.TestCellId, Hash = item.Hash }).ToList();
            lastTestCellId = listOfTestCells.Last().Id;
            // The command is built from the finished event and then overwritten with the
            // duplicate's id, the mapped cell group and the test cells. The mapping indexer throws
            // if a source group was not created during the copy.
            var changeNumberOfCells = lastCommunicationObject.ToCommand<ChangeCellGroupNumberOfCells>(this);
            changeNumberOfCells.AggregateId = duplicateExperimentId;
            changeNumberOfCells.CorrelationId = correlationId;
            changeNumberOfCells.CellGroupId = cellGroupMapping[item.cellGroupId];
            changeNumberOfCells.ReusableTestCells = listOfTestCells;
            changeNumberOfCells.CopyExperimentFinish = item.cellGroupId == lastCellGroupId;
            changeNumberOfCells.IgnoreConcurrency = true;
            await _changeNumberOfCellsHandler.HandleAsync(changeNumberOfCells).ConfigureAwait(false);
        }

        // lastTestCellId stays empty only when no group was processed, so in that case the
        // duplication is finished directly.
        if (lastTestCellId == Guid.Empty)
        {
            await _duplicateExperimentFinishHandler.HandleAsync(new DuplicateExperimentFinish
            {
                AggregateId = duplicateExperimentId,
                IgnoreConcurrency = true,
                CorrelationId = correlationId
            }).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// The test-cell aggregate id is the test cell id, so every row for that cell is updated.
    /// </summary>
    private Task HandleAsync(Aggregates.TestCells.Events.TestCell.TestCellInserted @event) => ModifyAddTestCellsAsync(@event.AggregateId, addTestCell => addTestCell.IsInserted = true);

    private Task HandleAsync(Aggregates.TestCells.Events.TestCell.TestCellRemoved @event) => ModifyAddTestCellsAsync(@event.AggregateId, addTestCell => addTestCell.IsInserted = false);

    /// <summary>
    /// Removes every usability row for a deleted test cell, across all experiments.
    /// </summary>
    private async Task HandleAsync(Aggregates.TestCells.Events.TestCell.TestCellDeleted @event)
    {
        var testCells = _addDuplicateTestCellReader.Get().Where(item => item.TestCellId == @event.AggregateId);
        foreach (var item in testCells)
        {
            await _addDuplicateTestCellWriter.DeleteAsync(item).ConfigureAwait(false);
        }
    }

    private Task HandleAsync(Aggregates.TestCells.Events.TestCell.TestCellDisassembled @event) => ModifyAddTestCellsAsync(@event.AggregateId, addTestCell => addTestCell.IsDisassembled = true);

    /// <summary>
    /// Each start writes a new row for the experiment, group and test cell, so a cell started in
    /// several experiments has one row per start.
    /// </summary>
    private async Task HandleAsync(Aggregates.TestCells.Events.TestCellInExperiment.TestCellExperimentStarted @event)
    {
        // When the event reports no PAT button, the cell's existing rows are marked inserted
        // before the new row is written, so the new row is not affected by this update.
        if (!@event.HasPatButton)
        {
            await ModifyAddTestCellsAsync(@event.AggregateId, addTestCell => addTestCell.IsInserted = true).ConfigureAwait(false);
        }

        await _addDuplicateTestCellWriter.UpsertAsync(new AddTestCellsToDuplicateCellGroup(Guid.NewGuid(), 0, @event.ExperimentId, @event.CellGroupId, @event.TestCellId, true, true, false, @event.Hash)).ConfigureAwait(false);
    }

    private Task HandleAsync(Aggregates.TestCells.Events.TestCellInExperiment.TestCellExperimentStopped @event) => ModifyAddTestCellsAsync(@event.AggregateId, addTestCell => addTestCell.IsInUse = false);
    /// <summary>
    /// Events from the experiment aggregate carry the test cell in TestCellId, because their
    /// AggregateId is the experiment.
    /// </summary>
    private Task HandleAsync(Aggregates.ExperimentDefinitions.Events.CellsAssembly.ExperimentTestCellToCellGroupAdded @event) => ModifyAddTestCellsAsync(@event.TestCellId, addTestCell => addTestCell.IsInUse = true);

    private Task HandleAsync(Aggregates.ExperimentDefinitions.Events.CellsAssembly.ExperimentTestCellFromCellGroupRemoved @event) => ModifyAddTestCellsAsync(@event.TestCellId, addTestCell => addTestCell.IsInUse = false);

    /// <summary>
    /// Drops the usability rows of a deleted cell group, matching both the experiment and the group
    /// id.
    /// </summary>
    private async Task HandleAsync(Aggregates.ExperimentDefinitions.Events.CellGroup.CellGroupDeleted @event)
    {
        var testCells = _addDuplicateTestCellReader.Get().Where(item => item.ExperimentId == @event.AggregateId && item.CellGroupId == @event.CellGroupId);
        foreach (var item in testCells)
        {
            await _addDuplicateTestCellWriter.DeleteAsync(item).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Every created experiment advances the counter. A counter of 4 becomes 5, so the next
    /// duplicate gets the reference id "Ref 5". The experiment's name is recorded as well.
    /// </summary>
    private async Task HandleAsync(Aggregates.ExperimentDefinitions.Events.Experiment.ExperimentCreated @event)
    {
        var experimentCounter = _experimentCounterReader.Get().Single();
        experimentCounter.ExperimentCounter++;
        await _experimentCounterWriter.UpsertAsync(experimentCounter).ConfigureAwait(false);
        await _experimentWriter.UpsertAsync(new DuplicateExperimentSagaExperiment(@event.AggregateId, 0, @event.Name)).ConfigureAwait(false);
    }

    private async Task HandleAsync(Aggregates.ExperimentDefinitions.Events.Experiment.ExperimentRenamed @event)
    {
        // Single() throws if the renamed experiment was never recorded by the ExperimentCreated
        // handler.
        var experiment = _experimentReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        experiment.Name = @event.Name;
        await _experimentWriter.UpsertAsync(experiment).ConfigureAwait(false);
    }

    private async Task HandleAsync(Aggregates.ExperimentDefinitions.Events.Experiment.ExperimentDeleted @event)
    {
        var experiment = _experimentReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        await _experimentWriter.DeleteAsync(experiment).ConfigureAwait(false);
    }

    /// <summary>
    /// Applies the change to every row for the test cell and saves each one; a cell with no rows is
    /// left as it is.
    /// </summary>
    private async Task ModifyAddTestCellsAsync(Guid testCellId, Action<AddTestCellsToDuplicateCellGroup> action)
    {
        var addTestCells = _addDuplicateTestCellReader.Get().Where(item => item.TestCellId == testCellId);
        foreach (var addTestCell in addTestCells)
        {
            action(addTestCell);
            await _addDuplicateTestCellWriter.UpsertAsync(addTestCell).ConfigureAwait(false);
        }
    }
}
