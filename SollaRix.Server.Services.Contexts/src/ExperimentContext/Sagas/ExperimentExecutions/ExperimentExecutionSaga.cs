/*
 * Keeps an in-memory experiment cache, the execution and script read models and the physical
 * device channels in step with events from composer, execution, execution-channel, field-list and
 * script aggregates. Each handler first updates the cache or the script read model, then upserts
 * or deletes the matching read-model document. Cell state changes also open or close the channel
 * log stream and then reset the channel, start a script or request an error reset. Most device
 * calls, header and footer writes and cell commands are skipped while RestoreRunning is set, so
 * replaying history rebuilds state without driving hardware. Unless a step left the channel
 * paused, it is resumed at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Streams;
using SollaRix.Server.Contract.Infrastructure.Streams.Events;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Notification.Graph;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Streams.Logs;
using SollaRix.Server.Services.Contexts.ExperimentContext.Streams.Measurements.MeasurementHeader;
using MediatR;
using Microsoft.Extensions.Logging;
using CellExecutionCommandEnum = SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels.CellExecutionCommandEnum;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentExecutions
{
    public class ExperimentExecutionSaga : SagaBase
    {
        /// <summary>
        /// Sends commands to other aggregates, such as the channel abort for older experiments and
        /// the channel reset request, without a typed handler for each command.
        /// </summary>
        private readonly IDynamicHandler _dynamicHandler;
        private readonly IHandleStream<MeasurementFooter> _closeMeasurementStreamHandler;
        private readonly IHandleStream<StreamExperimentStarted> _createStreamExperimentHandler;
        private readonly IHandleStream<StreamExperimentFinished> _finishStreamExperimentHandler;
        /// <summary>
        /// Looks up live device connections by device id; every use checks for null and only logs
        /// when the device is not found.
        /// </summary>
        private readonly IControllerCollection _controllerCollection;
        private readonly IHandleStream<MeasurementHeader> _createMeasurementStream;
        private readonly IHandleCommand<ExecuteCellCommand> _executeCellCommandHandler;
        private readonly IHandleStream<StreamScriptLogEntry> _scriptLogHandler;
        /// <summary>
        /// In-memory execution state shared by all handlers; its updated execution is what gets
        /// upserted into the read model after each change.
        /// </summary>
        private readonly IExperimentExecutionCache _experimentCache;
        /// <summary>
        /// Read model of executions, written from cache results so it mirrors the cache after every
        /// handled event.
        /// </summary>
        private readonly IReadModelWriter<ExperimentExecution> _experimentExecutionWriter;
        /// <summary>
        /// Script read model, queried with LINQ Single or SingleOrDefault over all entries; Single
        /// calls throw when zero or several entries match.
        /// </summary>
        private readonly IReadModelReader<ExperimentScript> _scriptReader;
        private readonly IReadModelWriter<ExperimentScript> _scriptWriter;

        public ExperimentExecutionSaga(
            IHandleStream<StreamScriptLogEntry> scriptLogHandler,
            IExperimentExecutionCache experimentCache,
            ICatchupSubscriptionHandler subscription,
            ILogger<ExperimentExecutionSaga> logger,
            IControllerCollection controllerCollection,
            IReadModelWriter<ExperimentExecution> experimentExecutionWriter,
            IReadModelReader<ExperimentScript> scriptReader,
            IReadModelWriter<ExperimentScript> scriptWriter,
            IAggregatePositionRepository<ExperimentExecutionSaga> position,
            IHandleStream<MeasurementHeader> createMeasurementStream,
            IHandleStream<MeasurementFooter> closeMeasurementStreamHandler,
            IHandleStream<StreamExperimentStarted> createStreamExperimentHandler,
            IHandleStream<StreamExperimentFinished> finishStreamExperimentHandler,
            IHandleCommand<ExecuteCellCommand> executeCellCommandHandler,
            IMediator mediator,
            SagaSettings settings,
            IDynamicHandler dynamicHandler) : base(subscription, logger, mediator, settings)
        {
            RestorePriority = 90;
            _scriptLogHandler = scriptLogHandler;
            _experimentCache = experimentCache;
            _controllerCollection = controllerCollection;
            _experimentExecutionWriter = experimentExecutionWriter;
            _scriptReader = scriptReader;
            _scriptWriter = scriptWriter;
            _createMeasurementStream = createMeasurementStream;
            _closeMeasurementStreamHandler = closeMeasurementStreamHandler;
            _createStreamExperimentHandler = createStreamExperimentHandler;
            _finishStreamExperimentHandler = finishStreamExperimentHandler;
            _executeCellCommandHandler = executeCellCommandHandler;
            _dynamicHandler = dynamicHandler;

            // Names the aggregate types whose events this saga consumes, together with the stored
            // position for this saga.
            Register(position, new ProjectionSettings(new List<Type>
            {
                typeof(ComposerAggregate),
                typeof(ExperimentExecutionAggregate),
                typeof(ExperimentExecutionChannelAggregate),
                typeof(FieldListAggregate),
                typeof(ScriptAggregate)
            }, typeof(ExperimentExecutionSaga)));

            // Execution lifecycle events: creation builds the cache entry, the state events update
            // or remove it.
            subscription.RegisterEventHandler<ExperimentExecutionCreated>(HandleAsync);
            subscription.RegisterEventHandler<StateChangedExperimentExecution>(HandleAsync);
            subscription.RegisterEventHandler<StateChangedCellGroupExecution>(HandleAsync);

            // Cell, script and measurement events drive the device channels and the measurement
            // header and footer streams.
            subscription.RegisterEventHandler<StateChangedCellExecution>(HandleAsync);
            subscription.RegisterEventHandler<StateChangedScriptExecution>(HandleAsync);
            subscription.RegisterEventHandler<MeasurementPrepared>(HandleAsync);
            subscription.RegisterEventHandler<MeasurementToCellAdded>(HandleAsync);
            subscription.RegisterEventHandler<StateChangedMeasurementExecution>(HandleAsync);

            // Composer events maintain the script read model that GetExperimentScript reads when a
            // cell starts a script.
            subscription.RegisterEventHandler<StandardComposerCreated>(HandleAsync);
            subscription.RegisterEventHandler<ScriptConfigurationCreated>(HandleAsync);
            subscription.RegisterEventHandler<ComposerStartableChanged>(HandleAsync);
            subscription.RegisterEventHandler<ComposerDeleted>(HandleAsync);

            // Script body updates, either for one running channel or for a stored script.
            subscription.RegisterEventHandler<CustomScriptUpdatedExperimentExecutionChannel>(HandleAsync);
            subscription.RegisterEventHandler<ScriptBodyChanged>(HandleAsync);
        }

        /// <summary>
        /// Builds the full execution tree from the creation event and stores it in both the cache
        /// and the read model.
        /// </summary>
        private async Task HandleAsync(ExperimentExecutionCreated @event)
        {
            // Every cell starts Idle and every script starts Waiting with graphs not arranged;
            // later state events change these through the cache.
            var experiment = new ExperimentExecution(@event.AggregateId, @event.VersionNumber)
            {
                ExperimentName = @event.ExperimentName,
                CellGroups = @event.CellGroups.Select(cellGroup => new CellGroup
                {
                    ExperimentId = @event.AggregateId,
                    CellGroupId = cellGroup.CellGroupId,
                    Cells = cellGroup.Cells.Select(cell => new Cell
                    {
                        ExperimentName = @event.ExperimentName,
                        ExperimentId = @event.AggregateId,
                        CellGroupId = cellGroup.CellGroupId,
                        CellGroupName = cellGroup.CellGroupName,
                        ExperimentCellId = cell.ExperimentCellId,
                        ChannelId = cell.ChannelId,
                        DeviceId = cell.DeviceId,
                        ChannelName = cell.ChannelName,
                        DeviceName = cell.DeviceName,
                        State = CellExecutionStateEnum.Idle,
                        CellTag = cell.CellTag,
                        Electrode1Weight = cell.Electrode1Weight,
                        Electrode2Weight = cell.Electrode2Weight,
                        Scripts = cell.Scripts.Select(scriptCreated => new Script
                        {
                            ExperimentCellId = cell.ExperimentCellId,
                            ComposerId = scriptCreated.ComposerId,
                            ScriptId = scriptCreated.ScriptId,
                            PositionInList = scriptCreated.PositionInList,
                            State = ScriptExecutionStatusEnum.Waiting,
                            ComposerName = scriptCreated.ComposerName,
                            ScriptType = scriptCreated.ScriptType switch
                            {
                                Aggregates.ExperimentExecutions.ScriptTypeEnum.Composer => Contract.Contexts.ExperimentContext.Aggregate.Composer.ScriptTypeEnum.Composer,
                                Aggregates.ExperimentExecutions.ScriptTypeEnum.CustomScript => Contract.Contexts.ExperimentContext.Aggregate.Composer.ScriptTypeEnum.CustomScript,
                                _ => throw new ArgumentOutOfRangeException()
                            },
                            GraphsArranged = false
                        }).ToList()
                    }).ToList()
                }).ToList()
            };

            // Outside a restore, channels this new experiment needs are first freed from older
            // experiments that still hold them.
            if (!RestoreRunning)
            {
                // Runs before AddExperiment, so the cache lookups inside see only experiments
                // already there, not the one being created.
                await AbortAllExperimentsThatShouldNotRunAnyMoreAsync(@event, experiment).ConfigureAwait(false);
            }

            // The cache is filled even during a restore, because later replayed events find their
            // cells through it.
            _experimentCache.AddExperiment(experiment);
            await _experimentExecutionWriter.UpsertAsync(experiment).ConfigureAwait(false);
        }

        /// <summary>
        /// For each device and channel of the new experiment, sends an abort to every cached
        /// experiment that has a cell on that same channel.
        /// </summary>
        private async Task AbortAllExperimentsThatShouldNotRunAnyMoreAsync(ExperimentExecutionCreated @event, ExperimentExecution experiment)
        {
            foreach (var cellGroup in experiment.CellGroups)
            {
                foreach (var cell in cellGroup.Cells)
                {
                    // All cached cells on this device and channel, possibly from several older
                    // experiments.
                    var foundCells = _experimentCache.GetCells(cell.DeviceId, cell.ChannelId);

                    foreach (var foundCell in foundCells)
                    {
                        if (cell.State != CellExecutionStateEnum.Idle)
                        {
                            continue;
                        }

                        // Resolves the experiment that owns the found cell; a cell with no cached
                        // experiment is skipped.
                        var foundExperiment = _experimentCache.Get(foundCell);

                        if (foundExperiment == null)
                        {
                            continue;
                        }

                        // The abort goes to the older experiment's aggregate, carrying the channel
                        // and device plus the new event's correlation id.
                        var abortCmd = @event.ToCommand<AbortChannelExecutionExistingData>(this);
                        abortCmd.AggregateId = foundExperiment.ResponseId;
                        abortCmd.ChannelId = foundCell.ChannelId;
                        abortCmd.DeviceId = foundCell.DeviceId;
                        // Concurrency is ignored so the abort is applied whatever version the
                        // older experiment aggregate is at.
                        abortCmd.IgnoreConcurrency = true;
                        abortCmd.CorrelationId = @event.CorrelationId;
                        await _dynamicHandler.HandleAsync<AbortChannelExecutionExistingData>(this, abortCmd).ConfigureAwait(false);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the measurement stream header, with field names, units, ids and value types from
        /// the cached field list.
        /// </summary>
        private async Task HandleAsync(MeasurementPrepared @event)
        {
            // Stays null for log files or when the field list is not cached; the header then
            // carries empty field lists.
            ExperimentFieldList experimentFieldList = null;
            var measurementValueTypes = new List<MeasurementValueType>();

            // Log files have no field list, so value types stay an empty list for them.
            if (!@event.IsLogfile)
            {
                // Example: a field list with an Integer and a Text field gives value types
                // [Integer, Text], in field order.
                if (_experimentCache.FieldListCache.TryGetValue(@event.FieldListId, out experimentFieldList))
                {
                    measurementValueTypes = experimentFieldList
                        .Fields
                        .Select(item => ToMeasurementFieldType(item.FieldType)).ToList();

                    Logger.LogTrace(
                        "MeasurementPrepared: got fieldlist from cache, Name:{Name}, Id:{Id}, field count:{Count}",
                        experimentFieldList.Name,
                        @event.FieldListId,
                        experimentFieldList.Fields.Count);
                }
                else
                {
                    // A missing field list is only logged; the header is still written, with empty
                    // field information.
                    Logger.LogError("MeasurementPrepared: Could not get Fieldlist (Id:{Id}) from ExperimentCache!", @event.FieldListId);
                }
            }

            // Header writing is skipped in a restore; the caller checks this before
            // AddMeasurementHeaderToEventStoreAsync does.
            if (!RestoreRunning)
            {
                await AddMeasurementHeaderToEventStoreAsync(@event, measurementValueTypes, experimentFieldList).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Attaches a running measurement to a script in the cache and read model, then lets the
        /// paused channel continue.
        /// </summary>
        private async Task HandleAsync(MeasurementToCellAdded @event)
        {
            var measurementValueTypes = new List<MeasurementValueType>();
            if (!@event.IsLogfile)
            {
                if (_experimentCache.FieldListCache.TryGetValue(@event.FieldListId, out ExperimentFieldList fieldList))
                {
                    measurementValueTypes = fieldList
                        .Fields
                        .Select(item => ToMeasurementFieldType(item.FieldType)).ToList();
                }
                else
                {
                    Logger.LogError("MeasurementToCellAdded: Could not get Fieldlist (Id:{Id}) from ExperimentCache!", @event.FieldListId);
                }
            }

            // IsRunning starts true; StateChangedMeasurementExecution with IsStopped later stops
            // it through StopScriptOnMeasurement.
            var measurement = new Measurement
            {
                FileName = @event.FileName,
                MeasurementId = @event.MeasurementId,
                FieldListId = @event.FieldListId,
                IsRunning = true,
                MeasurementTypes = measurementValueTypes,
                IsLog = @event.IsLogfile
            };

            // Located by execution, cell group, cell (the event's AggregateId) and script; the
            // cache returns the whole updated execution.
            var foundExecution = _experimentCache.AddMeasurementToScript(
                @event.ExperimentExecutionId,
                @event.CellGroupId,
                @event.AggregateId,
                @event.ScriptId,
                measurement);

            // Read-model update happens during restores too, so the projection is rebuilt on
            // replay.
            await _experimentExecutionWriter.UpsertAsync(foundExecution).ConfigureAwait(false);

            // Only live handling touches the device: the channel is resumed once the measurement
            // is registered.
            if (!RestoreRunning)
            {
                var deviceConnection = _controllerCollection.GetConnection(@event.DeviceId);

                if (deviceConnection != null)
                {
                    await deviceConnection.ResumeChannelAsync(@event.ChannelId).ConfigureAwait(false);
                }
                else
                {
                    Logger.LogError("Could not get Device with Id {DeviceId} from Controller-Collection", @event.DeviceId);
                }
            }
        }

        /// <summary>
        /// Handles only the stop of a measurement: closes its stream with a footer and marks it
        /// stopped in the cache.
        /// </summary>
        private async Task HandleAsync(StateChangedMeasurementExecution @event)
        {
            // Any non-stopped measurement state is ignored entirely.
            if (!@event.IsStopped)
            {
                return;
            }

            // The footer is written before the cache update; during a restore only the cache and
            // read model change.
            if (!RestoreRunning)
            {
                await AddMeasurementFooterToEventStoreAsync(@event).ConfigureAwait(false);
            }

            var foundExecution = _experimentCache.StopScriptOnMeasurement(
                @event.ExperimentExecutionId,
                @event.CellGroupId,
                @event.AggregateId,
                @event.ScriptId,
                @event.MeasurementId);

            await _experimentExecutionWriter.UpsertAsync(foundExecution).ConfigureAwait(false);
        }

        /// <summary>
        /// On a Stopped experiment, removes it from the cache and deletes its read-model document;
        /// other states do nothing.
        /// </summary>
        private Task HandleAsync(StateChangedExperimentExecution @event)
        {
            if (@event.State != ExperimentExecutionSimpleState.Stopped)
            {
                return Task.CompletedTask;
            }

            Logger.LogInformation("Killing State Table for ExperimentExecution {AggregateId}", @event.AggregateId);
            // The presence check stops RemoveExperiment and DeleteAsync from running for an
            // execution the cache does not hold, such as a second Stopped event.
            if (_experimentCache.Get(@event.AggregateId) != null)
            {
                var foundExperiment = _experimentCache.RemoveExperiment(@event.AggregateId);
                return _experimentExecutionWriter.DeleteAsync(foundExperiment);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Marks a cell group finished or not finished in the cache; the flag is true only for the
        /// Stopped state.
        /// </summary>
        private Task HandleAsync(StateChangedCellGroupExecution @event)
        {
            // A null result means nothing was found or changed, and the read model is then left
            // untouched.
            var foundExperiment = _experimentCache.GroupFinishedStateChanged(@event.AggregateId, @event.CellGroupId, @event.State == ExperimentExecutionSimpleState.Stopped);

            if (foundExperiment == null)
            {
                return Task.CompletedTask;
            }

            return _experimentExecutionWriter.UpsertAsync(foundExperiment);
        }

        /// <summary>
        /// Main path for a cell: log stream first, then cache and read model, then the device
        /// action for the new state, then the resume check.
        /// </summary>
        private async Task HandleAsync(StateChangedCellExecution @event)
        {
            // Runs before the cache update and without a RestoreRunning check, so log stream start
            // and finish also happen on replay.
            await NotifyChannelLogIfRequiredAsync(@event).ConfigureAwait(false);

            // The last argument tells the cache the cell has stopped, true only when the simple
            // state is Stopped.
            var execution = _experimentCache.ChangeCellState(
                @event.ExperimentExecutionId,
                @event.CellGroupId,
                @event.AggregateId,
                @event.State,
                @event.SimpleState == ExperimentExecutionSimpleState.Stopped);

            // An unknown cell ends handling here: no read-model write, no device action and no
            // resume.
            if (execution == null)
            {
                Logger.LogWarning("{DeviceId}-{ChannelId}-> Can't find Cell", @event.DeviceId, @event.ChannelId);
                return;
            }

            Logger.LogInformation(" *CELL STATE CHANGE* {DeviceId}-{ChannelId}-> Resuming Channel, state is: {State}",
                @event.DeviceId,
                @event.ChannelId,
                @event.State);

            // Read after ChangeCellState, so the script start below sees the cell as already
            // updated.
            var cell = _experimentCache.GetCell(@event.ExperimentExecutionId, @event.CellGroupId, @event.AggregateId);

            // The read model is written before any device call, so a device failure or exception
            // does not undo it.
            await _experimentExecutionWriter.UpsertAsync(execution).ConfigureAwait(false);

            // Only the script-start failure path sets this to true; every other path leaves it
            // false and the channel is resumed at the end.
            var channelWasPaused = false;
            switch (@event.State)
            {
                // OnCellStateChangeInitialResetRequestAsync always returns false, so the channel
                // is resumed after the reset.
                case CellExecutionStateEnum.StartingWithReset:
                    channelWasPaused = await OnCellStateChangeInitialResetRequestAsync(@event, @event.DeviceId, @event.ChannelId, @event.AggregateId).ConfigureAwait(false);
                    break;

                // Starts the composer's configured script on the channel; if that fails the cell
                // gets ErrorOccured and the channel stays paused.
                case CellExecutionStateEnum.StartingWithScript:
                    channelWasPaused = await OnCellStateChangeScriptRunRequestAsync(
                        @event,
                        @event.DeviceId,
                        @event.ChannelId,
                        @event.AggregateId,
                        @event.ComposerId,
                        execution,
                        cell).ConfigureAwait(false);
                    break;

                // Aborting and UnrecoverableError both ask the channel aggregate for a reset, ignoring
                // concurrency. A failed result is logged and not retried.
                case CellExecutionStateEnum.Aborting:
                case CellExecutionStateEnum.UnrecoverableError:
                    await OnCellStateChangeErrorResetRequestAsync(@event, @event.DeviceId, @event.ChannelId, @event.AggregateId).ConfigureAwait(false);
                    break;

                // A stop resets the channel, the only way to end the script it still runs; a failed
                // reset is logged.
                case CellExecutionStateEnum.Stopping:
                    await ResetChannelOnDeviceAsync(@event.DeviceId, @event.ChannelId).ConfigureAwait(false);
                    break;

                // These states need no device action; the channel is only resumed at the end.
                case CellExecutionStateEnum.ScriptRunning:
                case CellExecutionStateEnum.Idle:
                case CellExecutionStateEnum.Finishing:
                    break;

                // An unlisted state throws after the cache, read model and log stream have already
                // been updated.
                default:
                    throw new ArgumentOutOfRangeException();
            }

            Logger.LogTrace("{DeviceId}-{ChannelId}-> Channel Should be paused in State {State} -> {Resume}",
                @event.DeviceId,
                @event.ChannelId,
                @event.State,
                channelWasPaused);

            // Resume always comes last, so a channel paused earlier for this cell is released
            // unless a failure chose to keep it paused.
            await EnsureResumeWhenNotPausedAsync(channelWasPaused, @event.DeviceId, @event.ChannelId).ConfigureAwait(false);
        }

        /// <summary>
        /// Only StartingWithReset opens the channel log. Stopping, Aborting and UnrecoverableError close it. All other
        /// states leave it alone.
        /// </summary>
        private async Task NotifyChannelLogIfRequiredAsync(StateChangedCellExecution @event)
        {
            switch (@event.State)
            {
                case CellExecutionStateEnum.StartingWithReset:
                    await StartChannelLogAsync(@event).ConfigureAwait(false);
                    break;

                case CellExecutionStateEnum.Stopping:
                case CellExecutionStateEnum.Aborting:
                case CellExecutionStateEnum.UnrecoverableError:
                    await FinishChannelLogAsync(@event).ConfigureAwait(false);
                    break;
            }
        }

        /// <summary>
        /// Emits StreamExperimentFinished on the cell's log measurement stream, the counterpart of
        /// StartChannelLogAsync.
        /// </summary>
        private async Task FinishChannelLogAsync(StateChangedCellExecution @event)
        {
            // Expects the execution in the cache and exactly one cell on this device and channel
            // in it; otherwise the lookup or Single throws.
            var execution = _experimentCache.Get(@event.ExperimentExecutionId);
            var cell = execution.CellGroups.SelectMany(item => item.Cells)
                .Single(item => item.DeviceId == @event.DeviceId && item.ChannelId == @event.ChannelId);

            var script = cell.Scripts
                .Single(item => item.ComposerId == @event.ComposerId);

            // The log measurement is the single one whose file name contains log.txt,
            // case-insensitive; zero or several matches throw.
            var measurement = script.Measurements
                .Single(item => item.FileName.Contains("log.txt", StringComparison.InvariantCultureIgnoreCase));

            await _finishStreamExperimentHandler.HandleAsync(
                new StreamExperimentFinished
                {
                    Created = @event.Created,
                    CellTag = cell.CellTag,
                    ChannelId = cell.ChannelId,
                    ComposerId = script.ComposerId,
                    ComposerName = script.ComposerName,
                    CorrelationId = @event.CorrelationId,
                    DeviceId = cell.DeviceId,
                    EventId = Guid.NewGuid(),
                    ExperimentId = execution.ResponseId,
                    ExperimentName = execution.ExperimentName,
                    StreamId = measurement.MeasurementId,
                    CellGroupId = cell.CellGroupId,
                    CellGroupName = cell.CellGroupName,
                    ExperimentCellId = cell.ExperimentCellId,
                    MeasurementId = measurement.MeasurementId
                }).ConfigureAwait(false);
        }

        /// <summary>
        /// Emits StreamExperimentStarted on the cell's log measurement stream, using the same
        /// lookups as FinishChannelLogAsync.
        /// </summary>
        private async Task StartChannelLogAsync(StateChangedCellExecution @event)
        {
            var execution = _experimentCache.Get(@event.ExperimentExecutionId);
            var cell = execution.CellGroups.SelectMany(item => item.Cells)
                .Single(item => item.DeviceId == @event.DeviceId && item.ChannelId == @event.ChannelId);

            var script = cell.Scripts
                .Single(item => item.ComposerId == @event.ComposerId);

            var measurement = script.Measurements
                .Single(item => item.FileName.Contains("log.txt", StringComparison.InvariantCultureIgnoreCase));

            // The stream id and the measurement id are both the log measurement's id; the event id
            // is newly generated on each call.
            await _createStreamExperimentHandler.HandleAsync(
                new StreamExperimentStarted
                {
                    Created = @event.Created,
                    CellTag = cell.CellTag,
                    ChannelId = cell.ChannelId,
                    ComposerId = script.ComposerId,
                    ComposerName = script.ComposerName,
                    CorrelationId = @event.CorrelationId,
                    DeviceId = cell.DeviceId,
                    EventId = Guid.NewGuid(),
                    ExperimentId = execution.ResponseId,
                    ExperimentName = execution.ExperimentName,
                    StreamId = measurement.MeasurementId,
                    CellGroupId = cell.CellGroupId,
                    CellGroupName = cell.CellGroupName,
                    ExperimentCellId = cell.ExperimentCellId,
                    MeasurementId = measurement.MeasurementId
                }).ConfigureAwait(false);
        }

        /// <summary>
        /// Resumes the channel after a cell state change unless a restore is running or the handler
        /// deliberately paused it.
        /// </summary>
        private async Task EnsureResumeWhenNotPausedAsync(bool wasPaused, Guid deviceId, Guid channelId)
        {
            // During restore no device call is made; a paused channel must stay paused until a
            // later event resumes it.
            if (RestoreRunning || wasPaused)
            {
                return;
            }

            Logger.LogTrace("EnsureResumeWhenNotPausedAsync: No pausing from cell state change intended: Resuming channel:{Id} to make sure no deadlocking occurs, e.g. from prior delayed pausing", channelId);

            var deviceConnection = _controllerCollection.GetConnection(deviceId);

            if (deviceConnection != null)
            {
                await deviceConnection.ResumeChannelAsync(channelId).ConfigureAwait(false);
            }
            else
            {
                Logger.LogError("Could not get Device with Id {DeviceId} from Controller-Collection", deviceId);
            }
        }

        /// <summary>
        /// Resets the channel for a fresh start; on failure sends ErrorOccured to the cell without
        /// pausing.
        /// </summary>
        private async Task<bool> OnCellStateChangeInitialResetRequestAsync(ICommunicationObject @event, Guid deviceId, Guid channelId, Guid experimentCellId)
        {
            // During restore ResetChannelOnDeviceAsync reports success, so no error command is
            // produced on replay.
            if (await ResetChannelOnDeviceAsync(deviceId, channelId).ConfigureAwait(false))
            {
                return false;
            }

            // Without pauseChannel this returns false, and the method ignores the result anyway.
            await RunCellCommandAsync(
                    @event,
                    experimentCellId,
                    deviceId,
                    channelId,
                    CellExecutionCommandEnum.ErrorOccured)
                .ConfigureAwait(false);

            // Always false, so the caller resumes the channel in both the success and the failure
            // case.
            return false;
        }

        /// <summary>
        /// Asks the channel aggregate, with the channel id as aggregate id, to reset; it does not
        /// call the device connection directly.
        /// </summary>
        private async Task OnCellStateChangeErrorResetRequestAsync(ICommunicationObject @event, Guid deviceId, Guid channelId, Guid experimentCellId)
        {
            // Built from the cell event through ToCommand, with the saga passed in as well.
            var command = @event.ToCommand<RequestResetChannel>(this);

            command.AggregateId = channelId;
            command.IgnoreConcurrency = true;

            var resetChannelResult = await _dynamicHandler.HandleAsync<RequestResetChannel>(this, command)
                .ConfigureAwait(false);

            // An unsuccessful result is logged with the command and not retried.
            if (!resetChannelResult.IsSuccessful)
            {
                resetChannelResult.LogUnsuccessfulCommandResult(command, Logger);
            }
        }

        /// <summary>
        /// Starts the composer's script on the channel; returns true only when the failure path
        /// paused the channel.
        /// </summary>
        private async Task<bool> OnCellStateChangeScriptRunRequestAsync(
            ICommunicationObject @event,
            Guid deviceId,
            Guid channelId,
            Guid experimentCellId,
            Guid composerId,
            ExperimentExecution execution,
            Cell cell)
        {
            // GetExperimentScript runs before the restore check inside RunScriptOnDeviceAsync, so
            // a missing or unconfigured script throws even on replay.
            if (await RunScriptOnDeviceAsync(execution, cell, composerId, GetExperimentScript(composerId)).ConfigureAwait(false) != true)
            {
                return await RunCellCommandAsync(
                        @event,
                        experimentCellId,
                        deviceId,
                        channelId,
                        CellExecutionCommandEnum.ErrorOccured,
                        pauseChannel: true)
                    .ConfigureAwait(false);
            }

            // Success leaves the channel unpaused so the caller resumes it.
            return false;
        }

        /// <summary>
        /// Copies a script execution state into the cache and, when the script is found, into the
        /// read model.
        /// </summary>
        private async Task HandleAsync(StateChangedScriptExecution @event)
        {
            Logger.LogInformation(" *SCRIPT STATE CHANGE* {DeviceId}-{ChannelId}-> Resuming Channel, state is:{State}",
                @event.DeviceId,
                @event.ChannelId,
                @event.State);

            var execution = _experimentCache.ChangeScriptState(
                @event.ExperimentExecutionId,
                @event.CellGroupId,
                @event.AggregateId,
                @event.ScriptId,
                @event.State);

            // Null means the script was not found in the cache; nothing is written.
            if (execution == null)
            {
                return;
            }

            await _experimentExecutionWriter.UpsertAsync(execution).ConfigureAwait(false);
        }

        /// <summary>
        /// Removes the script read-model entry of a deleted composer; Single throws if there is not
        /// exactly one.
        /// </summary>
        private Task HandleAsync(ComposerDeleted @event)
        {
            var scriptConfigurationToDelete = _scriptReader.Get()
                .Single(item => item.ResponseId == @event.AggregateId);

            return _scriptWriter.DeleteAsync(scriptConfigurationToDelete);
        }

        /// <summary>
        /// Clears Configured when a configured composer stops being startable, so
        /// GetExperimentScript no longer finds it.
        /// </summary>
        private async Task HandleAsync(ComposerStartableChanged @event)
        {
            var scriptConfigurationStartableChanged = _scriptReader.Get()
                .Single(item => item.ResponseId == @event.AggregateId);

            // we can drop complete flag to make user to setup composer again
            if (scriptConfigurationStartableChanged.Configured && !@event.IsStartable)
            {
                scriptConfigurationStartableChanged.Configured = false;
                await _scriptWriter.UpsertAsync(scriptConfigurationStartableChanged).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Creates the script read-model entry for a new standard composer, with the hash taken
        /// from the decompressed body.
        /// </summary>
        private async Task HandleAsync(StandardComposerCreated @event)
        {
            // The composer aggregate id fills the first constructor argument, the id later looked
            // up through ResponseId; configuration is left at its default.
            var experimentScript = new ExperimentScript(@event.AggregateId, default, @event.Script.Body, @event.ScriptType, @event.Script.ScriptId);
            // The hash is taken over the decompressed text; RunScriptOnDeviceAsync compares
            // against it before sending the script.
            var scriptString = experimentScript.Body.UnCompressScript();
            experimentScript.Hash = scriptString.CalculateScriptHash();
            await _scriptWriter.UpsertAsync(experimentScript).ConfigureAwait(false);
        }

        /// <summary>
        /// Stores the composer's configuration and marks the script configured.
        /// </summary>
        private async Task HandleAsync(ScriptConfigurationCreated @event)
        {
            await CreateScriptConfigurationAsync(@event.AggregateId, @event.ScriptType, @event.ScriptConfiguration, true).ConfigureAwait(false);
            Logger.LogTrace("New ScriptConfigurationCreated: {@Event}", @event);
        }

        /// <summary>
        /// Updates a stored script body and hash found by script id, or creates the entry when none
        /// exists yet.
        /// </summary>
        private async Task HandleAsync(ScriptBodyChanged @event)
        {
            // SingleOrDefault lets a missing entry reach the create branch; more than one entry
            // with this script id still throws.
            var scriptConfiguration = _scriptReader.Get()
                .SingleOrDefault(item => item.ScriptId == @event.AggregateId);

            // Missing entry: a new one is created from the event with its composer id and script
            // type.
            if (scriptConfiguration == null)
            {
                var composerId = @event.ComposerId;
                var body = @event.Body;
                // The script-context type is mapped to the composer-context type; any other value
                // throws with the value as parameter name.
                var composerScriptType = @event.ScriptType switch
                {
                    Contract.Contexts.ExperimentContext.Aggregate.Script.ScriptTypeEnum.Composer => Contract.Contexts.ExperimentContext.Aggregate.Composer.ScriptTypeEnum.Composer,
                    Contract.Contexts.ExperimentContext.Aggregate.Script.ScriptTypeEnum.CustomScript => Contract.Contexts.ExperimentContext.Aggregate.Composer.ScriptTypeEnum.CustomScript,
                    _ => throw new ArgumentOutOfRangeException(@event.ScriptType.ToString())
                };

                scriptConfiguration = new ExperimentScript(composerId, default, body, composerScriptType, @event.AggregateId);
                await _scriptWriter.UpsertAsync(scriptConfiguration).ConfigureAwait(false);
                return;
            }

            // The hash comes from the event, not from the body, so it must match the decompressed
            // body for the later hash check to pass.
            scriptConfiguration.Body = @event.Body;
            scriptConfiguration.Hash = @event.Hash;

            await _scriptWriter.UpsertAsync(scriptConfiguration).ConfigureAwait(false);
        }

        /// <summary>
        /// Replaces the composer's script body and sends the new script to the running channel of
        /// that cell.
        /// </summary>
        private async Task HandleAsync(CustomScriptUpdatedExperimentExecutionChannel @event)
        {
            // Found by composer id through ResponseId; Single throws when there is not exactly one
            // entry.
            var experimentScript = _scriptReader.Get()
                .Single(item => item.ResponseId == @event.ComposerId);

            experimentScript.Body = @event.CustomScriptBody;
            // Recomputed from the new body, so the hash check in UpdateCustomScriptOnChannelAsync
            // passes for this body.
            experimentScript.Hash = experimentScript.Body.UnCompressScript().CalculateScriptHash();
            await _scriptWriter.UpsertAsync(experimentScript).ConfigureAwait(false);

            // The cell comes from the cache by experiment, group and cell id, and its execution is
            // then resolved from the cell.
            var cell = _experimentCache.GetCell(@event.ExperimentId, @event.CellGroupId, @event.AggregateId);
            var execution = _experimentCache.Get(cell);
            // The boolean device result is discarded, and no RestoreRunning check is made on this
            // path.
            await UpdateCustomScriptOnChannelAsync(execution, cell, @event.ComposerId, experimentScript).ConfigureAwait(false);
        }

        /// <summary>
        /// Sets the configuration text and the Configured flag on the composer's script entry.
        /// </summary>
        private async Task CreateScriptConfigurationAsync(
            Guid aggregateId,
            ScriptTypeEnum scriptType,
            string scriptConfiguration,
            bool isComplete = true)
        {
            var experimentScript = _scriptReader.Get()
                .Single(item => item.ResponseId == aggregateId);

            // Custom scripts keep their stored configuration; only the Configured flag changes for
            // them.
            if (scriptType != ScriptTypeEnum.CustomScript)
            {
                experimentScript.Configuration = scriptConfiguration;
            }

            // Every current caller passes true, so a created configuration always marks the script
            // usable by GetExperimentScript.
            experimentScript.Configured = isComplete;

            await _scriptWriter.UpsertAsync(experimentScript).ConfigureAwait(false);
        }

        /// <summary>
        /// Optionally pauses the channel, then sends a command to the cell aggregate; returns
        /// whether the pause path was taken.
        /// </summary>
        private async Task<bool> RunCellCommandAsync(
            ICommunicationObject @event,
            Guid experimentCellId,
            Guid deviceId,
            Guid channelId,
            CellExecutionCommandEnum? command,
            bool pauseChannel = false)
        {
            var paused = false;
            // During restore no command is sent and false is returned.
            if (RestoreRunning)
            {
                return false;
            }

            // Pausing comes before the command, so the channel stays held while the cell handles
            // the error.
            if (pauseChannel)
            {
                Logger.LogInformation("{DeviceId}-{ChannelId}-> Changing Cell Execution to {CellExecution}. Switched to Pause",
                    deviceId,
                    channelId,
                    command);

                var connection = _controllerCollection.GetConnection(deviceId);

                if (connection != null)
                {
                    await connection.PauseChannelAsync(channelId).ConfigureAwait(false);
                }
                else
                {
                    Logger.LogError("Could not get Device with Id {DeviceId} from Controller-Collection", deviceId);
                }

                // Set even when no connection was found, so the caller's final resume is skipped
                // in that case as well.
                paused = true;
            }
            else
            {
                Logger.LogInformation("{DeviceId}-{ChannelId}-> Changing Cell Execution to {CellExecution}. Switching NOT to Pause",
                    deviceId,
                    channelId,
                    command);
            }

            // Concurrency is ignored; the cell id is the aggregate id and the command value may be
            // null as the parameter allows.
            var cmd = @event.ToCommand<ExecuteCellCommand>(this);
            cmd.IgnoreConcurrency = true;
            cmd.AggregateId = experimentCellId;
            cmd.DeviceId = deviceId;
            cmd.Command = command;
            cmd.ChannelId = channelId;

            await _executeCellCommandHandler.HandleAsync(cmd).ConfigureAwait(false);

            // Reports the pause so EnsureResumeWhenNotPausedAsync leaves the channel paused.
            return paused;
        }

        /// <summary>
        /// Returns the single configured script entry for the composer; throws when none is
        /// configured or several match.
        /// </summary>
        private ExperimentScript GetExperimentScript(Guid composerId)
        {
            return _scriptReader.Get()
                .Single(item => item.Configured && item.ResponseId == composerId);
        }

        /// <summary>
        /// Resets the channel on the device and returns whether it worked; true during restore.
        /// </summary>
        private async Task<bool> ResetChannelOnDeviceAsync(Guid deviceId, Guid channelId)
        {
            // Reporting success on replay keeps callers from sending error commands while history
            // is rebuilt.
            if (RestoreRunning)
            {
                return true;
            }

            var deviceConnection = _controllerCollection.GetConnection(deviceId);
            Logger.LogInformation("{DeviceId}-{ChannelId}-> Trying to Reset Channel", deviceId, channelId);

            if (deviceConnection != null)
            {
                // No cancellation is possible; the call waits until the device answers.
                var resetResult = await deviceConnection.ResetChannelAsync(channelId, CancellationToken.None).ConfigureAwait(false);

                if (!resetResult)
                {
                    Logger.LogError("{DeviceId}-{ChannelId}-> Resetting Channel not successful", deviceId, channelId);

                    return false;
                }

                Logger.LogInformation("{DeviceId}-{ChannelId}-> Resetting Channel", deviceId, channelId);
                return true;
            }

            // A device missing from the controller collection counts as a failed reset.
            Logger.LogError("{DeviceId}-{ChannelId}-> Cannot find Channel", deviceId, channelId);
            return false;
        }

        /// <summary>
        /// Builds the modified custom script, logs it and pushes it to the channel that is already
        /// running; false when the device is missing.
        /// </summary>
        private async Task<bool> UpdateCustomScriptOnChannelAsync(ExperimentExecution execution, Cell cell, Guid composerId,
            ExperimentScript experimentScript)
        {
            // The cell must hold exactly one script for the composer, or Single throws.
            var script = cell.Scripts.Single(item => item.ComposerId == composerId);

            var scriptString = experimentScript.Body.UnCompressScript();

            // A body whose hash does not match throws ArgumentException, which leaves the handler
            // without reaching the device.
            if (scriptString.CalculateScriptHash() != experimentScript.Hash)
            {
                throw new ArgumentException("Hash values in ComposerScript unequal (UpdateCustomScriptOnChannelAsync)", nameof(experimentScript));
            }

            // Invariant culture and up to nine decimals, trailing zeros dropped: 0.0125 and 2 give
            // "m1 = 0.0125\nm2 = 2".
            var weight = $"m1 = {cell.Electrode1Weight.ToString("#0.#########", System.Globalization.CultureInfo.InvariantCulture)}\nm2 = {cell.Electrode2Weight.ToString("#0.#########", System.Globalization.CultureInfo.InvariantCulture)}";

            scriptString = scriptString.ReplaceWeightSection(weight);

            // Comments are stripped, then a fixed Lua print line is appended to the sent script
            // only; the log keeps the commented text without it.
            var customScriptToSend = scriptString.RemoveLuaComments() + "\nec.print(1, 'Script has been modified')\n";

            // Logged before the device call, so the log entry exists even when the device is
            // missing or rejects the update.
            var scriptLogEntry = new StreamScriptLogEntry
            {
                Created = DateTimeOffset.Now,
                Script = scriptString,
                ExperimentCellId = cell.ExperimentCellId,
                CellTag = cell.CellTag,
                CellGroupId = cell.CellGroupId,
                CellGroupName = cell.CellGroupName,
                ChannelId = cell.ChannelId,
                ComposerId = experimentScript.ResponseId,
                ComposerName = script.ComposerName,
                DeviceId = cell.DeviceId,
                EventId = Guid.NewGuid(),
                ExperimentId = execution.ResponseId,
                ExperimentName = execution.ExperimentName,
                FileName = script.ComposerName.EndsWith(".lua") ? script.ComposerName : script.ComposerName + ".lua",
                StreamId = _experimentCache.GetLogMeasurementIdForChannel(cell.ChannelId)
            };
            // Written to the channel's log measurement stream as given by the cache.
            await _scriptLogHandler.HandleAsync(scriptLogEntry).ConfigureAwait(false);

            // The device update result is this method's return value; no restore check is made
            // here.
            var deviceConnection = _controllerCollection.GetConnection(cell.DeviceId);
            if (deviceConnection != null)
            {
                return await deviceConnection.UpdateCustomScriptOnChannelAsync(cell.ChannelId, customScriptToSend, CancellationToken.None).ConfigureAwait(false);
            }

            Logger.LogError("Could not get Device with Id {DeviceId} from Controller-Collection", cell.DeviceId);
            return false;
        }

        /// <summary>
        /// Prepares the stored script for this cell and starts it on the channel; true on success
        /// or during restore, false otherwise.
        /// </summary>
        private async Task<bool> RunScriptOnDeviceAsync(ExperimentExecution execution, Cell cell, Guid composerId,
            ExperimentScript experimentScript)
        {
            // Returning true in a restore makes OnCellStateChangeScriptRunRequestAsync skip its
            // error path on replay.
            if (RestoreRunning)
            {
                return true;
            }

            var script = cell.Scripts.Single(item => item.ComposerId == composerId);

            var scriptString = experimentScript.Body.UnCompressScript();

            // A hash mismatch throws instead of sending; the exception leaves HandleAsync after
            // the read model was already written.
            if (scriptString.CalculateScriptHash() != experimentScript.Hash)
            {
                throw new ArgumentException("Hash values in ComposerScript unequal (RunScriptOnDeviceAsync)", nameof(experimentScript));
            }

            // Composer scripts get their stored step configuration inserted; custom scripts are
            // sent with their own body.
            if (script.ScriptType != ScriptTypeEnum.CustomScript)
            {
                scriptString = scriptString.ReplaceStepConfigurationSection(experimentScript.Configuration);
            }

            // Same weight text as for custom updates, e.g. 1.5 and 0.000000001 give "m1 = 1.5\nm2
            // = 0.000000001".
            var weight = $"m1 = {cell.Electrode1Weight.ToString("#0.#########", System.Globalization.CultureInfo.InvariantCulture)}\nm2 = {cell.Electrode2Weight.ToString("#0.#########", System.Globalization.CultureInfo.InvariantCulture)}";
            scriptString = scriptString.ReplaceWeightSection(weight);

            // Only the sent copy is stripped of Lua comments; the logged script keeps them for
            // reading.
            var scriptStringToSend = scriptString.RemoveLuaComments();

            // The file name gets .lua appended unless it already ends so, case-sensitive: "Charge"
            // becomes "Charge.lua".
            var scriptLogEntry = new StreamScriptLogEntry
            {
                Created = DateTimeOffset.Now,
                Script = scriptString,
                ExperimentCellId = cell.ExperimentCellId,
                CellTag = cell.CellTag,
                CellGroupId = cell.CellGroupId,
                CellGroupName = cell.CellGroupName,
                ChannelId = cell.ChannelId,
                ComposerId = experimentScript.ResponseId,
                ComposerName = script.ComposerName,
                DeviceId = cell.DeviceId,
                EventId = Guid.NewGuid(),
                ExperimentId = execution.ResponseId,
                ExperimentName = execution.ExperimentName,
                FileName = script.ComposerName.EndsWith(".lua") ? script.ComposerName : script.ComposerName + ".lua",
                StreamId = _experimentCache.GetLogMeasurementIdForChannel(cell.ChannelId)
            };
            // Logged before the device call, so a later start failure still leaves the script in
            // the log stream.
            await _scriptLogHandler.HandleAsync(scriptLogEntry).ConfigureAwait(false);

            // A missing device returns false, which leads to ErrorOccured with a paused channel.
            var deviceConnection = _controllerCollection.GetConnection(cell.DeviceId);
            if (deviceConnection != null)
            {
                return await deviceConnection.StartScriptOnChannelAsync(cell.ChannelId, scriptStringToSend, CancellationToken.None).ConfigureAwait(false);
            }

            Logger.LogError("Could not get Device with Id {DeviceId} from Controller-Collection", cell.DeviceId);
            return false;
        }

        /// <summary>
        /// Maps field-list field types one to one onto measurement value types; any other type
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        private MeasurementValueType ToMeasurementFieldType(FieldType fieldType)
        {
            return fieldType switch
            {
                FieldType.Integer => MeasurementValueType.Integer,
                FieldType.Decimal => MeasurementValueType.Decimal,
                FieldType.Timespan => MeasurementValueType.Timespan,
                FieldType.Text => MeasurementValueType.Text,
                _ => throw new ArgumentOutOfRangeException(nameof(fieldType), fieldType, null)
            };
        }

        /// <summary>
        /// Writes the header that opens a measurement stream; the stream id is the measurement id
        /// and the event id comes from the source event.
        /// </summary>
        private Task AddMeasurementHeaderToEventStoreAsync(MeasurementPrepared @event, IList<MeasurementValueType> valueType, ExperimentFieldList fieldList)
        {
            // Field names, units and ids come from the same field order, so the index matches
            // ValueTypes; a null field list gives empty collections. For StringIntegerMapping,
            // only fields with a non-empty mapping are grouped by field id, and the first field's
            // mapping wins, so duplicate ids cannot make ToDictionary throw.
            return _createMeasurementStream.HandleAsync(
                new MeasurementHeader
                {
                    StreamId = @event.MeasurementId,
                    ChannelId = @event.ChannelId,
                    DeviceId = @event.DeviceId,
                    Created = DateTimeOffset.Now,
                    EventId = @event.EventId,
                    FieldListId = @event.FieldListId,
                    ExperimentId = @event.ExperimentExecutionId,
                    ExperimentName = @event.ExperimentName,
                    CellGroupId = @event.CellGroupId,
                    CellGroupName = @event.CellGroupName,
                    ComposerId = @event.ComposerId,
                    ComposerName = @event.ComposerName,
                    ScriptId = @event.ScriptId,
                    ExperimentCellId = @event.AggregateId,
                    CellTag = @event.CellTag,
                    FileName = @event.FileName,
                    IsLogFile = @event.IsLogfile,
                    FieldNames = fieldList != null ? fieldList.Fields.Select(item => item.Name).ToList() : new List<string>(),
                    UnitNames = fieldList != null ? fieldList.Fields.Select(item => item.Unit).ToList() : new List<string>(),
                    FieldIds = fieldList != null ? fieldList.Fields.Select(item => item.FieldId).ToList() : new List<Guid>(),
                    ValueTypes = valueType,
                    StringIntegerMapping = fieldList != null
                        ? fieldList.Fields
                            .Where(item => item.StringIntegerMapping.Any()).GroupBy(item => item.FieldId, field => field,
                                (key, field) => new
                                {
                                    FieldId = key,
                                    Mapping = field.First().StringIntegerMapping
                                }).ToDictionary(value => value.FieldId,
                                value => value.Mapping)
                        : new Dictionary<Guid, Dictionary<string, int>>()
                });
        }

        /// <summary>
        /// Writes the footer that closes the measurement stream; nothing is written during a
        /// restore.
        /// </summary>
        private Task AddMeasurementFooterToEventStoreAsync(StateChangedMeasurementExecution @event)
        {
            if (RestoreRunning)
            {
                return Task.CompletedTask;
            }

            // Only the stream id links the footer to its header; the event id is new and the time
            // is the current local time.
            var measurementFooter = new MeasurementFooter
            {
                EventId = Guid.NewGuid(),
                Created = DateTimeOffset.Now,
                CorrelationId = @event.CorrelationId,
                StreamId = @event.MeasurementId
            };

            // Logged before the write is awaited, so the message appears even if the handler then
            // fails.
            Logger.LogInformation("Added Measurement Footer to event stream, id = {Id}", measurementFooter.StreamId);
            return _closeMeasurementStreamHandler.HandleAsync(measurementFooter);
        }
    }
}
