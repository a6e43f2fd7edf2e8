/*
 * Runs one StreamLogExecutionProcessor per log measurement, keyed by the execution's ResponseId,
 * which for executions created here equals the MeasurementId. A MeasurementToCellAdded event
 * flagged as a logfile stores a new StreamLogExecution read model and starts its processor, and
 * when the read models go live every stored execution is registered again. A processor reports its
 * end through a callback that removes, stops and disposes it. Deleting an experiment deletes the
 * stored executions whose ExperimentExecutionId matches it, and deleting a measurement log clears
 * that measurement's log collection through the shared entry writer.
 */
using MediatR;

using Microsoft.Extensions.Logging;

using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Saga.StreamLogExecutions;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Events;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.StreamLogExecutions;

/// <summary>
/// Saga that handles the execution and processing of stream logs.
/// </summary>
public class StreamLogExecutionSaga : SagaBase
{
    private readonly IReadModelReader<StreamLogExecution> _logReader;
    private readonly IReadModelWriter<StreamLogExecution> _logWriter;
    private readonly ILogger<StreamLogExecutionSaga> _logger;
    private readonly Func<ILogger<StreamLogExecutionProcessor>> _processorLogFactory;
    /// <summary>
    /// Shared by all MeasurementLogDeleted events; each handler points it at one collection by
    /// setting CollectionName before deleting.
    /// </summary>
    private readonly IReadModelWriter<Contract.Contexts.ExperimentContext.Saga.StreamLogExecutions.MeasurementLogDataEntry> _writer;
    private readonly IFactory<StreamLogExecutionWriter, StreamLogExecution> _writerFactory;
    private readonly IFactory<StreamLogExecutionLastErrorWriter, StreamLogExecution> _errorLogWriterFactory;
    private readonly Func<Contract.Notification.SignalR.INotification> _notificationFactory;
    /// <summary>
    /// Called on every registration, so each processor gets its own position repository and, from
    /// the next factory, its own measurement subscription.
    /// </summary>
    private readonly Func<IStreamPositionRepository> _measurementPositionFactory;
    private readonly Func<IStreamCatchupSubscriptionHandler> _measurementSubscriptionFactory;
    /// <summary>
    /// Running processors by execution ResponseId; a second registration for the same id restarts
    /// the existing processor instead of creating a new one.
    /// </summary>
    private readonly IDictionary<Guid, StreamLogExecutionProcessor> _streamLogProcessors;

    public StreamLogExecutionSaga(
        Func<IStreamCatchupSubscriptionHandler> measurementSubscriptionFactory,
        Func<IStreamPositionRepository> measurementPositionFactory,
        IReadModelReader<StreamLogExecution> logReader,
        IReadModelWriter<StreamLogExecution> logWriter,
        IAggregatePositionRepository<StreamLogExecutionSaga> position,
        ICatchupSubscriptionHandler subscription,
        ILogger<StreamLogExecutionSaga> logger,
        Func<ILogger<StreamLogExecutionProcessor>> processorLogFactory,
        IReadModelWriter<Contract.Contexts.ExperimentContext.Saga.StreamLogExecutions.MeasurementLogDataEntry> writer,
        IMediator mediator,
        SagaSettings settings,
        IFactory<StreamLogExecutionWriter, StreamLogExecution> writerFactory,
        IFactory<StreamLogExecutionLastErrorWriter, StreamLogExecution> errorLogWriterFactory,
        Func<Contract.Notification.SignalR.INotification> notificationFactory)
        : base(subscription, logger, mediator, settings)
    {
        _streamLogProcessors = new Dictionary<Guid, StreamLogExecutionProcessor>();
        _measurementSubscriptionFactory = measurementSubscriptionFactory;
        _measurementPositionFactory = measurementPositionFactory;
        _logReader = logReader;
        _logWriter = logWriter;
        _logger = logger;
        _processorLogFactory = processorLogFactory;
        _errorLogWriterFactory = errorLogWriterFactory;
        _writer = writer;
        _writerFactory = writerFactory;
        _notificationFactory = notificationFactory;

        // Registers the saga's position with projection settings naming the three aggregate types
        // whose events it follows.
        Register<StreamLogExecutionSaga>(position, new ProjectionSettings(new List<Type>
                                                                              {
                                                                                  typeof(ExperimentExecutionChannelAggregate),
                                                                                  typeof(ExperimentExecutionAggregate),
                                                                                  typeof(ExperimentDefinitionAggregate)
                                                                              }, typeof(StreamLogExecutionSaga)));

        subscription.RegisterEventHandler<MeasurementToCellAdded>(HandleAsync);
        subscription.RegisterEventHandler<ExperimentDeleted>(HandleAsync);
        subscription.RegisterEventHandler<MeasurementLogDeleted>(HandleAsync);
    }

    private async Task HandleAsync(ExperimentDeleted @event)
    {
        // Matches on ExperimentExecutionId against the deleted aggregate's id and deletes each
        // match one at a time.
        var logsToDelete = _logReader.Get().Where(item => item.ExperimentExecutionId == @event.AggregateId);

        foreach (var logToDelete in logsToDelete)
        {
            await _logWriter.DeleteAsync(logToDelete).ConfigureAwait(false);
        }
    }

    private async Task HandleAsync(MeasurementToCellAdded @event)
    {
        // Non-log measurements are ignored; only logfile measurements get a processor.
        if (!@event.IsLogfile)
        {
            return;
        }

        // Uses version 0 and the MeasurementId as ResponseId, so the registry key and the
        // measurement id are the same value for this execution.
        StreamLogExecution execution = new StreamLogExecution(@event.MeasurementId, 0)
                                       {
                                           ChannelId = @event.ChannelId,
                                           DeviceId = @event.DeviceId,
                                           MeasurementId = @event.MeasurementId,
                                           ExperimentExecutionId = @event.ExperimentExecutionId,
                                           ExperimentCellId = @event.AggregateId
                                       };
        // Persisted before the processor starts, so the execution is among those
        // AllReadmodelsLiveAsync reads back.
        await _logWriter.UpsertAsync(execution).ConfigureAwait(false);
        _logger.LogDebug("Got StreamLogExportCreated event, trying to register Log with MeasurementId:{MeasurementId}", execution.MeasurementId);
        await RegisterLogAsync(execution).ConfigureAwait(false);
    }

    private async Task RegisterLogAsync(StreamLogExecution execution)
    {
        IStreamPositionRepository position = _measurementPositionFactory();

        // The lookup key uses StreamLogExecutionProcessor as type and ResponseId for both id
        // parts. Here it only feeds the debug message; the same repository is then handed to the
        // processor.
        _logger.LogDebug("Starting Log Processor for Channel {ChannelId} at position {@Position}", execution.ResponseId, position.GetLastPosition(new StreamPositionPrimaryKey(typeof(StreamLogExecutionProcessor), execution.ResponseId, execution.ResponseId)));

        // An existing entry is started again rather than replaced, so one id maps to at most one
        // processor in the registry.
        if (_streamLogProcessors.ContainsKey(execution.ResponseId))
        {
            await _streamLogProcessors[execution.ResponseId].StartAsync().ConfigureAwait(false);
            return;
        }

        // Each processor gets fresh instances from every factory plus per-execution writers for
        // entries and last errors; ProcessFinishedCallbackAsync is how it unregisters itself.
        StreamLogExecutionProcessor processor = new StreamLogExecutionProcessor(_processorLogFactory(),
                                                                                _notificationFactory(),
                                                                                execution,
                                                                                _measurementSubscriptionFactory(),
                                                                                position,
                                                                                ProcessFinishedCallbackAsync,
                                                                                _errorLogWriterFactory.Create(execution),
                                                                                _writerFactory.Create(execution));

        // Added before StartAsync, so if the finish callback runs while start is still in
        // progress, the entry is already there to remove.
        _streamLogProcessors.Add(execution.ResponseId, processor);

        await processor.StartAsync().ConfigureAwait(false);
    }

    private void UnregisterLogExecution(StreamLogExecution execution)
    {
        // An unknown id is only logged; nothing is stopped or disposed.
        if (!_streamLogProcessors.ContainsKey(execution.ResponseId))
        {
            _logger.LogError("Unregistered Log Processor, no processor for ChannelId:{ChannelId}", execution.ResponseId);
            return;
        }

        StreamLogExecutionProcessor experimentExecutionChannelProcessor = _streamLogProcessors[execution.ResponseId];

        // The processor is stopped and disposed only if its entry was actually removed from the
        // registry.
        if (_streamLogProcessors.Remove(execution.ResponseId))
        {
            experimentExecutionChannelProcessor.Stop();
            experimentExecutionChannelProcessor.Dispose();
            _logger.LogDebug("Unregistered Log Processor, ChannelId:{ChannelId}", execution.ResponseId);
        }
        else
        {
            _logger.LogError("Cannot Remove Log Processor from Registry, ChannelId:{ChannelId}", execution.ResponseId);
        }
    }

    /// <summary>
    /// Wraps the synchronous unregister as a completed task to fit the processor's async callback.
    /// </summary>
    private Task ProcessFinishedCallbackAsync(StreamLogExecution execution)
    {
        UnregisterLogExecution(execution);

        return Task.CompletedTask;
    }

    /// <summary>
    /// Runs when the read models are live. It registers every stored execution, restarting those
    /// already in the registry. A failing registration ends the loop, and the error is logged
    /// rather than thrown.
    /// </summary>
    public override async Task AllReadmodelsLiveAsync()
    {
        try
        {
            IQueryable<StreamLogExecution> executions = _logReader.Get();

            foreach (StreamLogExecution execution in executions)
            {
                _logger.LogDebug("Set all Readmodels Live, trying to register Log with Channel Id:{ChannelId}", execution.ResponseId);
                await RegisterLogAsync(execution).ConfigureAwait(false);
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error in AllReadmodelsLiveAsync StreamLogExecutionSaga");
        }
    }

    private async Task HandleAsync(MeasurementLogDeleted @event)
    {
        // Points the shared writer at the deleted log's measurementlog collection and clears every
        // entry in it; this CollectionName stays on the writer until the next delete.
        _writer.CollectionName = StreamLogName.GetCollectionName(@event.LogMeasurementId);
        await _writer.DeleteAllAsync().ConfigureAwait(false);
    }
}
