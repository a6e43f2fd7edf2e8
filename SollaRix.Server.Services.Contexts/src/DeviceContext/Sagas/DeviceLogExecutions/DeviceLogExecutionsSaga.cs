/*
 * Follows a per-device event stream and turns device log events into stored records and live
 * notifications. Each DeviceLogExecutionProcessor runs a catch-up subscription from a saved
 * position. From each batch it keeps the ChannelDeviceLogEntry events not marked as channel logs,
 * sends one notification per entry and then inserts the batch into a collection named from the
 * execution's ResponseId. The saga handles DeviceCreated and DeviceDeleted from the device
 * aggregate. Creation stores an execution record and starts a processor; deletion clears that
 * device's log collection and removes the record. At startup, AllReadmodelsLiveAsync starts a
 * processor for each stored execution, and disposing the saga disposes every processor it holds.
 */
namespace SollaRix.Server.Services.Contexts.DeviceContext.Sagas.DeviceLogExecutions;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MediatR;
using Microsoft.Extensions.Logging;
using Server.Contract.Contexts.DeviceContext.Saga.DeviceLogExecutions;
using Server.Contract.Contexts.DeviceContext.Streams.DeviceLog;
using Server.Contract.Infrastructure.Queries;
using Server.Contract.Infrastructure.Settings;
using Server.Contract.Infrastructure.Subscriptions;
using Server.Contract.Notification.SignalR;
using Server.Contract.Notification.SignalR.Device;
using Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;
using Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events;
using INotification = Server.Contract.Notification.SignalR.INotification;

public class DeviceLogExecutionProcessor : IDisposable
{
    private readonly INotification _notification;
    private readonly ILogger<DeviceLogExecutionProcessor> _logger;
    private readonly DeviceLogExecution _execution;
    private readonly Func<IStreamCatchupSubscriptionHandler> _catchupSubscriptionFactory;
    private readonly IStreamPositionRepository _position;
    /// <summary>
    /// Built from the processor type and the ResponseId, which is passed for both id arguments. The
    /// same key is used to read the resume position and to save new positions.
    /// </summary>
    private readonly StreamPositionPrimaryKey _positionPrimaryKey;
    private readonly IReadModelWriter<DeviceLogDto> _writer;
    /// <summary>
    /// Null until the first StartAsync and replaced on each later start, so every use of it is
    /// null-conditional.
    /// </summary>
    private IStreamCatchupSubscriptionHandler _catchupSubscription;

    public DeviceLogExecutionProcessor(
        INotification notification,
        ILogger<DeviceLogExecutionProcessor> logger,
        DeviceLogExecution execution,
        Func<IStreamCatchupSubscriptionHandler> catchupSubscriptionFactory,
        IStreamPositionRepository position,
        IReadModelWriter<DeviceLogDto> writer)
    {
        this._notification = notification;
        this._logger = logger;
        this._execution = execution;
        this._catchupSubscriptionFactory = catchupSubscriptionFactory;
        this._position = position;
        this._writer = writer;
        // Set before CreateIndex and before any insert so that all writes from this processor go
        // to this device's collection. GetFilteredDeviceLog reads from the same collection through
        // the same naming function.
        this._writer.CollectionName = GetDeviceLogName.LogCollectionName(this._execution.ResponseId);

        this._positionPrimaryKey = new StreamPositionPrimaryKey(
            typeof(DeviceLogExecutionProcessor),
            this._execution.ResponseId,
            this._execution.ResponseId);

        // Compound index named "1": DeviceId and Severity descending, then Created ascending.
        // These are the fields GetFilteredDeviceLog filters and sorts on.
        this._writer.CreateIndex(new IndexOptions<DeviceLogDto>(
            "1",
            new List<IndexField<DeviceLogDto>>
            {
                new()
                {
                    Direction = IndexDirection.Descending,
                    Expression = item => item.DeviceId
                },
                new()
                {
                    Direction = IndexDirection.Descending,
                    Expression = item => item.Severity
                },
                new()
                {
                    Direction = IndexDirection.Ascending,
                    Expression = item => item.Created
                }
            }));
    }

    /// <summary>
    /// Callback that the catch-up subscription calls with each batch of stream events.
    /// </summary>
    private async Task EventProcessorAsync(IList<PositionWithStreamData> events)
    {
        // Other event types and entries with IsChannelLog set are dropped. Each kept entry becomes
        // a DTO with its event id, version 0 and the execution's ResponseId.
        var eventsToAppend = events.Select(item => item.StreamEvent)
            .OfType<ChannelDeviceLogEntry>()
            .Where(item => !item.IsChannelLog)
            .Select(item => new DeviceLogDto(
                item.EventId,
                0L,
                this._execution.ResponseId,
                item.LogMessage,
                item.Severity,
                item.Created,
                item.Source)).ToList();

        // An empty result sends no notifications and makes no insert call.
        if (eventsToAppend.Any())
        {
            // Notifications are awaited one by one before the insert, so an exception from
            // NotifyAsync leaves the whole batch unstored.
            foreach (var message in eventsToAppend)
            {
                await this._notification.NotifyAsync(new DeviceLogDtoMessage
                {
                    ResponseId = message.ResponseId,
                    VersionNumber = message.VersionNumber,
                    DeviceId = message.DeviceId,
                    LogMessage = message.LogMessage,
                    Severity = message.Severity,
                    Created = message.Created,
                    Source = message.Source
                }).ConfigureAwait(false);
            }

            await this._writer.InsertManyAsync(eventsToAppend).ConfigureAwait(false);
        }
    }

    private Task PositionUpdaterAsync(PositionSavePoint position)
    {
        // The save point takes the key's string form as its Id before it is stored under that key.
        position.Id = this._positionPrimaryKey.ToString();
        return this._position.SetLastPositionAsync(this._positionPrimaryKey, position);
    }

    /// <summary>
    /// startLogVersionNumber is passed with the key to GetLastPosition, and the value returned is
    /// where the subscription starts.
    /// </summary>
    public async Task StartAsync(long startLogVersionNumber = -1)
    {
        // Disposing any previous subscription first means a repeated StartAsync leaves only one
        // subscription feeding this processor.
        this._catchupSubscription?.Dispose();
        this._catchupSubscription = this._catchupSubscriptionFactory();

        // The callbacks are registered before the subscription starts; the last two callbacks do
        // nothing.
        await this._catchupSubscription.RegisterAsync(
            this.EventProcessorAsync,
            this.PositionUpdaterAsync,
            () => Task.CompletedTask,
            () => Task.CompletedTask).ConfigureAwait(false);

        await this._catchupSubscription.StartAsync(
            this._position.GetLastPosition(this._positionPrimaryKey, startLogVersionNumber),
            this._execution.ResponseId,
            $"DeviceLogDto Execution for Device {this._execution.ResponseId}").ConfigureAwait(false);

        this._logger.LogInformation("Device Log Processor instantiated for Device {DeviceId}",
            this._execution.ResponseId);
    }

    /// <summary>
    /// Stops the subscription before DeleteAllAsync clears this device's log collection.
    /// </summary>
    public Task DeleteAsync()
    {
        this._catchupSubscription?.Dispose();
        return this._writer.DeleteAllAsync();
    }

    public void Dispose()
    {
        this._catchupSubscription?.Dispose();
    }
}

public class DeviceLogExecutionsSaga : SagaBase
{
    /// <summary>
    /// Factories, so that each processor gets its own writer, position repository, logger and
    /// notification instance. The writer must not be shared because every processor sets its own
    /// CollectionName on it.
    /// </summary>
    private readonly Func<IStreamCatchupSubscriptionHandler> _subscriptionFactory;
    private readonly Func<IStreamPositionRepository> _logPositionFactory;
    private readonly Func<IReadModelWriter<DeviceLogDto>> _deviceLogDataWriterFactory;
    private readonly Func<ILogger<DeviceLogExecutionProcessor>> _loggerFactory;
    private readonly Func<INotification> _notificationFactory;
    private readonly IReadModelReader<DeviceLogExecution> _reader;
    private readonly IReadModelWriter<DeviceLogExecution> _writer;
    /// <summary>
    /// One processor per device, keyed by ResponseId. The key is checked before a new processor is
    /// created.
    /// </summary>
    private readonly Dictionary<Guid, DeviceLogExecutionProcessor> _processors = new();
    private bool _disposedValue;

    public DeviceLogExecutionsSaga(
        Func<IStreamCatchupSubscriptionHandler> subscriptionFactory,
        Func<IStreamPositionRepository> logPositionFactory,
        Func<IReadModelWriter<DeviceLogDto>> deviceLogDataWriterFactory,
        Func<ILogger<DeviceLogExecutionProcessor>> loggerFactory,
        Func<INotification> notificationFactory,
        IReadModelReader<DeviceLogExecution> reader,
        IReadModelWriter<DeviceLogExecution> writer,
        IAggregatePositionRepository<DeviceLogExecutionsSaga> position,
        ICatchupSubscriptionHandler subscription,
        ILogger<DeviceLogExecutionsSaga> logger,
        IMediator mediator,
        SagaSettings settings) :
        base(subscription, logger, mediator, settings)
    {
        this._subscriptionFactory = subscriptionFactory;
        this._logPositionFactory = logPositionFactory;
        this._deviceLogDataWriterFactory = deviceLogDataWriterFactory;
        this._loggerFactory = loggerFactory;
        this._notificationFactory = notificationFactory;
        this._reader = reader;
        this._writer = writer;

        // Registers the saga's own position repository, with DeviceAggregate as the source of the
        // events it handles.
        this.Register<DeviceLogExecutionsSaga>(position, new ProjectionSettings(new List<Type>
        {
            typeof(DeviceAggregate)
        }, typeof(DeviceLogExecutionsSaga)));

        // Both HandleAsync overloads are bound by event type.
        subscription.RegisterEventHandler<DeviceCreated>(this.HandleAsync);
        subscription.RegisterEventHandler<DeviceDeleted>(this.HandleAsync);
    }

    private async Task RegisterAndStartExecutionAsync(DeviceLogExecution execution)
    {
        // A second registration for the same ResponseId is only logged, and the running processor
        // is kept.
        if (this._processors.ContainsKey(execution.ResponseId))
        {
            this.Logger.LogWarning(
                "Registering new DeviceLogExecutionProcessor failed. Device already exists. DeviceId : {DeviceId}",
                execution.ResponseId);
            return;
        }

        this.Logger.LogDebug("Registering new DeviceLogExecutionProcessor. DeviceId : {DeviceId}",
            execution.ResponseId);

        var processor = new DeviceLogExecutionProcessor(
            this._notificationFactory(),
            this._loggerFactory(),
            execution,
            this._subscriptionFactory,
            this._logPositionFactory(),
            this._deviceLogDataWriterFactory());

        // The entry is added before StartAsync. If starting throws, the entry stays, and later
        // registrations for that device are refused.
        this._processors.Add(execution.ResponseId, processor);
        await processor.StartAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Starts a processor for every stored execution. A failure for one device is logged and the
    /// loop goes on with the later devices.
    /// </summary>
    public override async Task AllReadmodelsLiveAsync()
    {
        try
        {
            // The inner catch lets the loop go on past a failing device. The outer catch handles
            // exceptions raised by the enumeration itself, which end the loop.
            foreach (var id in this._reader.Get())
            {
                try
                {
                    await this.RegisterAndStartExecutionAsync(id).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    this.Logger.LogError(e, "Starting DeviceLogExecutionProcessor failed. DeviceId : {DeviceId}",
                        id.ResponseId);
                }
            }
        }
        catch (Exception e)
        {
            this.Logger.LogError(e, "Unhandled Exception in AllReadmodelsLiveAsync");
        }
    }

    private async Task HandleAsync(DeviceCreated @event)
    {
        // The device's aggregate id becomes the execution's ResponseId, with version 0. That id
        // also names the device's log collection.
        var execution = new DeviceLogExecution(@event.AggregateId, 0);
        // The record is stored before the processor starts, so AllReadmodelsLiveAsync finds it on
        // a later startup.
        await this._writer.UpsertAsync(execution).ConfigureAwait(false);
        await this.RegisterAndStartExecutionAsync(execution).ConfigureAwait(false);
    }

    private async Task HandleAsync(DeviceDeleted @event)
    {
        // Single throws when no stored execution, or more than one, has this device id.
        var execution = this._reader.Get().Single(item => item.ResponseId == @event.AggregateId);

        // If no processor is held for the device, only the execution record is deleted and the log
        // collection is left untouched.
        if (this._processors.TryGetValue(execution.ResponseId, out var processor))
        {
            await processor.DeleteAsync().ConfigureAwait(false);
        }

        await this._writer.DeleteAsync(execution).ConfigureAwait(false);
    }

    protected override async ValueTask DisposeAsync(bool disposing)
    {
        // The flag stops the processors from being disposed twice, but the base DisposeAsync is
        // still called every time.
        if (!this._disposedValue)
        {
            if (disposing)
            {
                foreach (var deviceLogProcessor in this._processors.Values)
                {
                    deviceLogProcessor.Dispose();
                }

                this._processors.Clear();
            }

            this._disposedValue = true;
        }

        await base.DisposeAsync(disposing).ConfigureAwait(false);
    }
}
