/*
 * Keeps one processor per device channel that copies channel log entries from a catch-up stream
 * subscription into a per-channel read-model collection, and sends each entry as a notification
 * and to the server log. The saga follows DeviceAggregate events: ChannelCreated finds or stores
 * an execution record and starts a processor, DeviceChannelRemoved stops one, and DeviceDeleted
 * clears the device's log collections and execution records. Once all read models are live, a
 * processor is started for each stored execution. Each processor saves its stream position under a
 * key built from its ResponseId, so a restarted processor resumes where it stopped.
 */
using SollaRix.Server.Contract.Contexts.DeviceContext.Saga.DeviceChannelLogExecutions;
using SollaRix.Server.Contract.Contexts.DeviceContext.Streams.DeviceLog;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.Device;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events;
using MediatR;
using Microsoft.Extensions.Logging;
using INotification = SollaRix.Server.Contract.Notification.SignalR.INotification;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Sagas.DeviceChannelLogExecutions;

/// <summary>
/// Handles one channel's log execution: it owns a writer bound to that channel's collection, a
/// position key, and a catch-up subscription that is created anew on each StartAsync.
/// </summary>
public class DeviceChannelLogExecutionProcessor : IDisposable
{
    private readonly Func<IStreamCatchupSubscriptionHandler> _catchupSubscriptionFactory;
    private readonly DeviceChannelLogExecution _execution;
    private readonly ILogger<DeviceChannelLogExecutionProcessor> _logger;
    private readonly INotification _notification;
    private readonly IStreamPositionRepository _position;
    /// <summary>
    /// Built from this type and the execution's ResponseId, so each channel keeps its own saved
    /// position.
    /// </summary>
    private readonly StreamPositionPrimaryKey _positionPrimaryKey;
    private readonly IReadModelWriter<DeviceChannelLogDto> _writer;
    /// <summary>
    /// Null until StartAsync runs; StartAsync replaces it, and Dispose releases it.
    /// </summary>
    private IStreamCatchupSubscriptionHandler _catchupSubscription;

    public DeviceChannelLogExecutionProcessor(
        INotification notification,
        ILogger<DeviceChannelLogExecutionProcessor> logger,
        DeviceChannelLogExecution execution,
        Func<IStreamCatchupSubscriptionHandler> catchupSubscriptionFactory,
        IStreamPositionRepository position,
        IReadModelWriter<DeviceChannelLogDto> writer)
    {
        _notification = notification;
        _logger = logger;
        _execution = execution;
        _catchupSubscriptionFactory = catchupSubscriptionFactory;
        _position = position;
        _writer = writer;

        // The writer instance belongs to this processor, so its collection must be set before the
        // index is created and before any insert or delete.
        _writer.CollectionName = GetDeviceChannelLogName.LogCollectionName(_execution.DeviceId,
            _execution.ResponseId);
        _positionPrimaryKey = new StreamPositionPrimaryKey(typeof(DeviceChannelLogExecutionProcessor),
            _execution.ResponseId, _execution.ResponseId);

        // Index "1" covers DeviceId, ChannelId and Severity ascending and Created descending,
        // matching lookups by device, channel and severity that list the newest entries first.
        _writer.CreateIndex(new IndexOptions<DeviceChannelLogDto>("1",
        [
            new IndexField<DeviceChannelLogDto>
            {
                Direction = IndexDirection.Ascending,
                Expression = item => item.DeviceId
            },
            new IndexField<DeviceChannelLogDto>
            {
                Direction = IndexDirection.Ascending,
                Expression = item => item.ChannelId
            },
            new IndexField<DeviceChannelLogDto>
            {
                Direction = IndexDirection.Ascending,
                Expression = item => item.Severity
            },
            new IndexField<DeviceChannelLogDto>
            {
                Direction = IndexDirection.Descending,
                Expression = item => item.Created
            }
        ]));
    }

    public void Dispose()
    {
        // The null check covers a processor that is disposed without ever being started.
        _catchupSubscription?.Dispose();
        _logger.LogInformation("Stopping LogExecution Processor. LogExecution:{@LogExecution}", _execution);
    }

    private async Task EventProcessorAsync(IList<PositionWithStreamData> events)
    {
        // Keeps only ChannelDeviceLogEntry events whose IsChannelLog is set and ignores all other
        // events in the batch; each DTO is built with a new Guid and version 0.
        var eventsToAppend = events.Select(item => item.StreamEvent)
            .OfType<ChannelDeviceLogEntry>().Where(item => item.IsChannelLog).Select(item =>
                new DeviceChannelLogDto(Guid.NewGuid(), 0, item.DeviceId, item.ChannelId, item.LogMessage,
                    item.Severity, item.Created, item.Source)).ToList();
        // A batch with no channel log entries writes, notifies and logs nothing.
        if (eventsToAppend.Any())
        {
            foreach (var log in eventsToAppend)
            {
                // Notification and logging run for each entry before the single batch insert, so
                // an exception here leaves the whole batch uninserted.
                await _notification
                    .NotifyAsync(new DeviceChannelLogDtoMessage
                    {
                        ResponseId = log.ResponseId, VersionNumber = log.VersionNumber, DeviceId = log.DeviceId,
                        ChannelId = log.ChannelId, LogMessage = log.LogMessage, Severity = log.Severity,
                        Created = log.Created, Source = log.Source
                    })
                    .ConfigureAwait(false);
                PushToLogfile(log);
            }


            // One insert call covers every entry kept from the batch.
            await _writer.InsertManyAsync(eventsToAppend).ConfigureAwait(false);
        }
    }

    private void PushToLogfile(DeviceChannelLogDto log)
    {
        // Channel severities are mapped onto logger levels; Fatal logs at Critical.
        switch (log.Severity)
        {
            case Contract.Logging.LogSeverity.Trace:
                _logger.LogTrace("CHANNELDEVICELOG:{@Log}", log);
                break;

            case Contract.Logging.LogSeverity.Debug:
                _logger.LogDebug("CHANNELDEVICELOG:{@Log}", log);
                break;

            case Contract.Logging.LogSeverity.Info:
                _logger.LogInformation("CHANNELDEVICELOG:{@Log}", log);
                break;

            case Contract.Logging.LogSeverity.Warning:
                _logger.LogWarning("CHANNELDEVICELOG:{@Log}", log);
                break;

            case Contract.Logging.LogSeverity.Error:
                _logger.LogError("CHANNELDEVICELOG:{@Log}", log);
                break;

            case Contract.Logging.LogSeverity.Fatal:
                _logger.LogCritical("CHANNELDEVICELOG:{@Log}", log);
                break;

            default:
                // A severity outside the six listed values throws, which ends EventProcessorAsync
                // before the insert.
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Called by the subscription with each save point; the Id is set to the key's string so the
    /// repository stores one record per channel.
    /// </summary>
    private async Task PositionUpdaterAsync(PositionSavePoint position)
    {
        position.Id = _positionPrimaryKey.ToString();
        await _position.SetLastPositionAsync(_positionPrimaryKey, position);
    }

    /// <summary>
    /// Clears all documents in this channel's collection; the subscription keeps running until
    /// Dispose.
    /// </summary>
    public async Task DeleteAsync()
    {
        await _writer.DeleteAllAsync().ConfigureAwait(false);
    }

    public async Task StartAsync(long startLogVersionNumber = -1)
    {
        // Releasing an earlier subscription first keeps a repeated StartAsync from leaving two
        // subscriptions feeding the same collection.
        _catchupSubscription?.Dispose();

        _logger.LogInformation("Starting new LogExecution Processor. LogExecution:{@LogExecution}", _execution);

        // A saved position overrides the caller's start value: with a saved position of 42, the
        // start becomes 42; with none, the given value, -1 by default, is kept.
        var position = _position.GetLastPosition(_positionPrimaryKey, -1);
        if (position.Position != null)
        {
            startLogVersionNumber = position.Position.Value;
        }

        _catchupSubscription = _catchupSubscriptionFactory();
        // Handlers must be registered before the subscription starts; the two remaining hooks are
        // no-ops.
        await _catchupSubscription.RegisterAsync(EventProcessorAsync, PositionUpdaterAsync,
            () => Task.CompletedTask, () => Task.CompletedTask).ConfigureAwait(false);

        // The position is read again with the chosen start value as its fallback, and the
        // subscription is started on the stream named by the channel's ResponseId.
        await _catchupSubscription.StartAsync(_position.GetLastPosition(_positionPrimaryKey, startLogVersionNumber),
            _execution.ResponseId,
            $"ChannelLog Execution for Device {_execution.DeviceId}, Channel {_execution.ResponseId}").ConfigureAwait(false);
    }
}

/// <summary>
/// Starts, stops and deletes channel log processors as device channels come and go, and keeps the
/// execution records that let processors be restarted.
/// </summary>
public class DeviceChannelLogExecutionSaga : SagaBase
{
    private readonly IReadModelReader<DeviceChannelLogExecution> _reader;
    private readonly IReadModelWriter<DeviceChannelLogExecution> _writer;
    private readonly Func<IStreamCatchupSubscriptionHandler> _subscriptionFactory;
    /// <summary>
    /// Factories give each processor its own repository, writer, logger and notification instances;
    /// the writer must be distinct because each processor sets its own CollectionName.
    /// </summary>
    private readonly Func<IStreamPositionRepository> _logPositionFactory;
    private readonly Func<IReadModelWriter<DeviceChannelLogDto>> _deviceLogDataWriterFactory;
    private readonly Func<ILogger<DeviceChannelLogExecutionProcessor>> _loggerFactory;
    private readonly Func<INotification> _notificationFactory;
    /// <summary>
    /// Running processors keyed by ResponseId, the channel id.
    /// </summary>
    private readonly Dictionary<Guid, DeviceChannelLogExecutionProcessor> _processors = new();
    private bool _disposedValue;

    public DeviceChannelLogExecutionSaga(
        IReadModelReader<DeviceChannelLogExecution> reader,
        IReadModelWriter<DeviceChannelLogExecution> writer,
        Func<IStreamCatchupSubscriptionHandler> subscriptionFactory,
        Func<IStreamPositionRepository> logPositionFactory,
        Func<IReadModelWriter<DeviceChannelLogDto>> deviceLogDataWriterFactory,
        Func<ILogger<DeviceChannelLogExecutionProcessor>> loggerFactory,
        Func<INotification> notificationFactory,
        IAggregatePositionRepository<DeviceChannelLogExecutionSaga> position,
        ICatchupSubscriptionHandler subscription,
        ILogger<DeviceChannelLogExecutionSaga> logger,
        IMediator mediator,
        SagaSettings settings) : base(subscription, logger, mediator, settings)
    {
        _reader = reader;
        _writer = writer;
        _subscriptionFactory = subscriptionFactory;
        _logPositionFactory = logPositionFactory;
        _deviceLogDataWriterFactory = deviceLogDataWriterFactory;
        _loggerFactory = loggerFactory;
        _notificationFactory = notificationFactory;
        // Registers this saga to follow DeviceAggregate events, with its position stored in the
        // given repository.
        Register<DeviceChannelLogExecutionSaga>(position,
            new ProjectionSettings(new List<Type> { typeof(DeviceAggregate) },
                typeof(DeviceChannelLogExecutionSaga)));

        subscription.RegisterEventHandler<ChannelCreated>(HandleAsync);
        subscription.RegisterEventHandler<DeviceChannelRemoved>(HandleAsync);
        subscription.RegisterEventHandler<DeviceDeleted>(HandleAsync);
    }

    public override async Task AllReadmodelsLiveAsync()
    {
        // A failing execution is logged, and the executions after it are still started.
        try
        {
            foreach (var execution in _reader.Get())
            {
                try
                {
                    await RegisterAndStartExecutionAsync(execution).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    Logger.LogError(e, "Starting DeviceChannelLogExecutionProcessor failed. ChannelId : {ChannelId}",
                        execution.ResponseId);
                }
            }
        }
        catch (Exception e)
        {
            Logger.LogError(e, "Unhandled Exception in AllReadmodelsLiveAsync");
        }
    }

    private async Task RegisterAndStartExecutionAsync(DeviceChannelLogExecution execution)
    {
        // A second start for the same channel only logs a warning and keeps the existing
        // processor.
        if (_processors.ContainsKey(execution.ResponseId))
        {
            Logger.LogWarning("Registering new DeviceLogExecutionProcessor failed. Channel already exists. ChannelId : {ChannelId}",
                execution.ResponseId);
            return;
        }

        Logger.LogDebug("Registering new DeviceChannelLogExecutionProcessor. ChannelId : {ChannelId}",
            execution.ResponseId);

        var p = new DeviceChannelLogExecutionProcessor(_notificationFactory(),
            _loggerFactory(), execution, _subscriptionFactory, _logPositionFactory(),
            _deviceLogDataWriterFactory());
        // The processor is added before it starts, so the duplicate check also sees processors
        // that are still starting.
        _processors.Add(execution.ResponseId, p);
        await p.StartAsync().ConfigureAwait(false);
    }

    private async Task HandleAsync(ChannelCreated @event)
    {
        // SingleOrDefault throws if more than one record matches the channel and device.
        var execution = _reader.Get()
            .SingleOrDefault(item => item.ResponseId == @event.ChannelId && item.DeviceId == @event.AggregateId);
        if (execution == null)
        {
            // A new record starts at version 0 and is stored before the processor starts, so
            // AllReadmodelsLiveAsync can restart it later.
            execution = new DeviceChannelLogExecution(@event.ChannelId, 0, @event.AggregateId);
            await _writer.UpsertAsync(execution).ConfigureAwait(false);
        }

        await RegisterAndStartExecutionAsync(execution).ConfigureAwait(false);
    }

    /// <summary>
    /// Stops the channel's processor but keeps its log collection and execution record.
    /// </summary>
    private Task HandleAsync(DeviceChannelRemoved @event)
    {
        var log = _reader.Get()
            .SingleOrDefault(item => item.ResponseId == @event.ChannelId && item.DeviceId == @event.AggregateId);
        if (log == null)
        {
            Logger.LogWarning("Cannot find Channel to remove. Event: {@Event}", @event);
            return Task.CompletedTask;
        }

        // A record without a running processor, for example one whose start was never reached, is
        // only logged.
        if (!_processors.TryGetValue(log.ResponseId, out var p))
        {
            Logger.LogWarning("Cannot find Processor to remove. Event: {@Event}", @event);
            return Task.CompletedTask;
        }

        // Disposing before removal stops the subscription so no further entries are written for
        // this channel.
        p.Dispose();
        _ = _processors.Remove(log.ResponseId);
        return Task.CompletedTask;
    }

    private async Task HandleAsync(DeviceDeleted @event)
    {
        // Covers every stored execution of the device, whether or not its processor is running.
        var executionList =
            _reader.Get().Where(item => item.DeviceId == @event.AggregateId);
        foreach (var execution in executionList)
        {
            if(_processors.TryGetValue(execution.ResponseId, out var p))
            {
                // Data is deleted through the processor's own writer before the processor is
                // stopped.
                await p.DeleteAsync().ConfigureAwait(false);
                p.Dispose();
                _ = _processors.Remove(execution.ResponseId);
            }
            else
            {
                // Without a running processor, a fresh writer pointed at the same collection name
                // clears the data.
                var writer = _deviceLogDataWriterFactory();
                writer.CollectionName = GetDeviceChannelLogName.LogCollectionName(execution.DeviceId, execution.ResponseId);
                await writer.DeleteAllAsync().ConfigureAwait(false);
            }
            // The execution record is removed in both cases, so the channel is not restarted after
            // a restart of the saga.
            await _writer.DeleteAsync(execution).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Processors are released only on the first call with disposing set, while the base class is
    /// disposed on every call.
    /// </summary>
    protected override async ValueTask DisposeAsync(bool disposing)
    {
        if (!_disposedValue)
        {
            if (disposing)
            {
                foreach (var p in _processors.Values)
                {
                    p.Dispose();
                }

                _processors.Clear();
            }

            _disposedValue = true;
        }

        await base.DisposeAsync(disposing).ConfigureAwait(false);
    }
}

/// <summary>
/// Both the processor and the DeviceDeleted path build collection names here, so they always
/// address the same collection.
/// </summary>
public static class GetDeviceChannelLogName
{
    public static string LogCollectionName(Guid deviceId, Guid channelId)
    {
        // Both ids use the default Guid format, giving "channellog-" followed by the device id, a
        // hyphen and the channel id.
        return $"channellog-{deviceId}-{channelId}";
    }
}
