/*
 * Follows one EventStore stream, or the stream category when no stream id is set, from a saved
 * position and hands its events to a registered processor in batches. Catch-up deliveries pass
 * through an Rx subject that converts them, queues them in _pausedEvents and buffers by time or
 * count. Each buffer only triggers ProcessEventsAsync, which drains the whole queue, calls the
 * processor, saves the position and runs the callbacks. RegisterAsync must run before StartAsync.
 * Recoverable drops restart from the last save point after ten seconds.
 */
using Microsoft.Extensions.Logging;

using EventStoreClient = EventStore.ClientAPI;


using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Collections.Concurrent;
using System.Threading.Channels;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Streams;
using SollaRix.Server.Contract.Infrastructure.Streams.Events;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;

namespace SollaRix.Server.Readmodel.Subscriptions.StreamSubscriptions;

public class StreamCatchupSubscription : IStreamCatchupSubscriptionHandler
{
    private readonly EventStoreClient.IEventStoreConnection _connection;
    private readonly ILogger _logger;
    private readonly IExperimentStreamChannelProvider _streamChannel;
    /// <summary>
    /// Lets one ProcessEventsAsync run at a time hold the drain; it is released in that method's
    /// finally block.
    /// </summary>
    private readonly SemaphoreSlim _isAvailable = new(1, 1);
    private readonly IDictionary<string, Type> _typeResolver;
    /// <summary>
    /// Converted events and the live marker wait here between the Rx pipeline and
    /// ProcessEventsAsync. Its size also drives the back-pressure in EventAppearedAsync.
    /// </summary>
    private readonly ConcurrentQueue<StreamEventWithPosition> _pausedEvents = new();
    /// <summary>
    /// Set once a drain holds the semaphore. A call that sees it returns 0 at once and leaves
    /// queued items to the running drain or a later one.
    /// </summary>
    private bool _dequeueRunning;
    private IDisposable _disposable;
    private Func<Task> _endChunkCallback;
    private Func<IList<PositionWithStreamData>, Task> _eventProcessor;
    private Subject<ResolvedEventWithType> _eventSubject;
    private PositionSavePoint _lastSavePoint;
    private string _name;
    private Func<PositionSavePoint, Task> _positionUpdater;
    private Func<Task> _isLiveCallback;

    private Func<Task> _startChunkCallback;
    private Guid _streamId;
    private EventStoreClient.EventStoreStreamCatchUpSubscription _subscription;
    private TimeSpan _timeSpanToBuffer;
    private Func<PositionWithStreamData, Task> _hasFooterCallback;
    // The items and live marker of a batch whose processor threw; they go first into the next batch.
    private List<PositionWithStreamData> _unprocessedItems = new();
    /// <summary>
    /// Set when a batch that threw had seen the live marker, so the next successful batch still
    /// raises the live callback.
    /// </summary>
    private bool _unsentIsLive;

    public StreamCatchupSubscription(ILogger<StreamCatchupSubscription> logger, EventStoreClient.IEventStoreConnection connection, IDictionary<string, Type> typeResolver, IExperimentStreamChannelProvider streamChannel)
    {
        _logger = logger;
        _connection = connection;
        _typeResolver = typeResolver;
        _streamChannel = streamChannel;
    }

    /// <summary>
    /// A stream id selects its own stream-{id:N} stream. Guid.Empty selects the $ce-stream category
    /// stream, whose entries are links to events of the streams in that category.
    /// </summary>
    private string StreamName => _streamId != Guid.Empty ? $"stream-{_streamId:N}" : "$ce-stream";
    /// <summary>
    /// Set by Stop and cleared by StartAsync. The drop handler reads it to treat a user-initiated
    /// drop as expected and to skip the delayed restart.
    /// </summary>
    public bool ShouldDisconnect { get; set; }

    /// <summary>
    /// Only stores the callbacks. StartAsync throws when no event processor was stored, and any
    /// other callback left null is skipped.
    /// </summary>
    public Task RegisterAsync(
        Func<IList<PositionWithStreamData>, Task> eventProcessor,
        Func<PositionSavePoint, Task> positionUpdater = null,
        Func<Task> startBatchCallback = null,
        Func<Task> endBatchCallback = null,
        Func<Task> isLiveCallback = null, 
        Func<PositionWithStreamData, Task> hasFooter = null)
    {
        _eventProcessor = eventProcessor;
        _positionUpdater = positionUpdater;
        _startChunkCallback = startBatchCallback;
        _endChunkCallback = endBatchCallback;
        _isLiveCallback = isLiveCallback;
        _hasFooterCallback = hasFooter;
        return Task.CompletedTask;
    }

    public async Task StartAsync(PositionSavePoint savePoint, Guid streamId, string name, TimeSpan timeSpanToBuffer = default)
    {
        ShouldDisconnect = false;
        _name = name;
        _streamId = streamId;
        // The default TimeSpan.Zero becomes one second. This must be set before InitEventSubject,
        // because the pipeline reads it when it is built.
        _timeSpanToBuffer = timeSpanToBuffer == default ? TimeSpan.FromSeconds(1) : timeSpanToBuffer;
        // Builds a fresh pipeline before the checks below, replacing one left by an earlier start
        // or restart.
        InitEventSubject();

        if (_eventProcessor == null) throw new ArgumentException("EventProcessor Callback required");

        // A restart reuses this instance, so an earlier subscription is stopped first; failing to
        // stop it is only logged.
        if (_subscription != null)
            try
            {
                _subscription.Stop();
            }
            catch (Exception exception)
            {
                _logger.LogWarning(exception, "Unable to stop Subscription {SubscriptionName}", name);
            }

        _lastSavePoint = savePoint ?? throw new ArgumentException("Savepoint required");

        // The footer callback sees the stream's current last event before any event is delivered.
        // It gets a save point carrying that event's number, and _lastSavePoint itself is not
        // changed.
        if (_hasFooterCallback != null) await CheckFooterAndInvokeCallbackAsync().ConfigureAwait(false);

        // A negative position means nothing has been processed yet, and null makes the
        // subscription read from the stream's start. A position of 41 makes it deliver event 42
        // onward, and the processed count starts at 41.
        long? startPosition = null;
        if (savePoint.Position >= 0) startPosition = savePoint.Position;

        // Seeds the progress figures. Available is the last event number, or 0 when the stream
        // can't be read, and ProcessEventsAsync raises it if processing passes it.
        long lastEvent = await _connection.GetLastEventNumberAsync(StreamName).ConfigureAwait(false);
        NumberOfEventsAvailable = lastEvent;

        NumberOfEventsProcessed = startPosition ?? 0;

        // The settings are a live queue of 2,000,000 events, reads of 100 events, verbose logging
        // on and link events resolved. The $ce-stream category stream needs resolved links to
        // yield the original events.
        _subscription = _connection.SubscribeToStreamFrom(
            StreamName,
            startPosition,
            new EventStoreClient.CatchUpSubscriptionSettings(2000000, 100, true, true, _name),
            (i, resolvedEvent) => EventAppearedAsync(i, resolvedEvent),
            i => EventstoreLiveProcessingStarted(i),
            (i, reason, exception) => SubscriptionDropped(i, reason, exception));

      

        _logger.LogDebug(
            "SubscribeToStreamFrom, subscription StreamId:{StreamId}, subscription name:{SubscriptionName}, StreamName:{Name}",
            _subscription.StreamId, _subscription.SubscriptionName, StreamName);
        await StartWriterAsync(streamId, startPosition).ConfigureAwait(false);
    }

    private async Task StartWriterAsync(Guid streamId, long? startPosition)
    {

        var writer = _streamChannel.GetWriter();

        var streamInfo = new ExperimentStreamChannelInfo()
        {
            StreamName = StreamName,
            StreamId = streamId,
            Started = true
        };

        try
        {
            // Waits until the channel can take an item and retries TryWrite if another writer took
            // the space. If the channel is completed, WaitToWriteAsync returns false and the
            // report is dropped without a log.
            while (await writer.WaitToWriteAsync().ConfigureAwait(false))
            {
                if (writer.TryWrite(streamInfo))
                {
                    _logger.LogDebug("Measurement Subscription Started for Stream : {StreamName} at Position {@Position}", StreamName, startPosition);
                    break;
                }
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "StreamInfo-ChannelWriter: didn't successfully wrote information from Measurement Stream: {StreamName}", StreamName);
        }
    }

    private async Task CheckFooterAndInvokeCallbackAsync()
    {
        var slice = await _connection.ReadStreamEventsBackwardAsync(StreamName, EventStoreClient.StreamPosition.End, 1, true).ConfigureAwait(false);

        if (slice.Events.Any())
        {
            var resolvedEvent = slice.Events.First();

            if (resolvedEvent.Event != null)
            {
                Type lastEventType = null;
                try
                {
                    // The indexer throws for an unknown event type name. That is logged, and the
                    // footer callback is skipped.
                    lastEventType = _typeResolver[resolvedEvent.Event.EventType];
                }
                catch (Exception exception)
                {
                    _logger.LogError(exception, "Event-Type {@Event} could not be assigned to any known Type",
                        resolvedEvent.Event.EventType);
                }
                if (lastEventType != null)
                {
                    var evt = resolvedEvent.ConvertToStreamBase(lastEventType);

                    var streamData = new PositionSavePoint
                    {
                        Id = _lastSavePoint.Id,
                        Position = resolvedEvent.OriginalEventNumber,
                        LastProcessedId = evt.EventId
                    };

                    await _hasFooterCallback(new PositionWithStreamData(evt, streamData)).ConfigureAwait(false);
                }
            }
        }
    }

    /// <summary>
    /// ShouldDisconnect is set before the subscription stops, so the resulting UserInitiated drop
    /// is logged as expected and does not restart. Queued events and any batch kept from a failed
    /// processor are discarded, so a later start resumes from the save point it is given.
    /// </summary>
    public void Stop()
    {
        _logger.LogDebug("Stopping Subscription {SubscriptionName}", _name);

        ShouldDisconnect = true;
        _subscription?.Stop();

        // Skipped once the subject is disposed, since OnCompleted would throw there, as on a
        // second Dispose.
        if (_eventSubject is { IsDisposed: false }) _eventSubject?.OnCompleted();

        _pausedEvents.Clear();
        _unprocessedItems = new List<PositionWithStreamData>();
        _unsentIsLive = false;

        IsLive = false;
    }

    private bool IsLive { get; set; }


    /// <summary>
    /// Stops first so the subject is completed before it and the pipeline subscription are
    /// disposed.
    /// </summary>
    public void Dispose()
    {
        _logger.LogTrace("Disposing {Name}", _name);
        Stop();
        _disposable?.Dispose();
        _eventSubject?.Dispose();
    }

    public long NumberOfEventsAvailable { get; private set; }
    public long NumberOfEventsProcessed { get; private set; }

    /// <summary>
    /// Each element is a resolved event with its target type, or the live marker with a null type,
    /// which becomes position -1. Buffer emits a chunk after _timeSpanToBuffer or 300 items,
    /// whichever comes first. The chunk's contents are ignored: it only triggers
    /// ProcessEventsAsync, which drains the whole queue.
    /// </summary>
    private void InitEventSubject()
    {
        _eventSubject?.OnCompleted();
        _disposable?.Dispose();

        _eventSubject = new Subject<ResolvedEventWithType>();

        _disposable = _eventSubject
            .Select(item =>
            {
                if (item.Type == null) return new StreamEventWithPosition(-1, null);

                var evt = item.Event.ConvertToStreamBase(item.Type);

                return new StreamEventWithPosition(item.Event.OriginalEventNumber, evt);
            }).Select(EnqueueEvent)
            .Buffer(_timeSpanToBuffer, 300).Where(item => item.Any())
            .SelectTryAsync(_ => ProcessEventsAsync(), "process event")
            .SubscribeResult(_logger);
    }

    private bool EnqueueEvent(StreamEventWithPosition item)
    {
        if (item == null) return false;
        _pausedEvents.Enqueue(item);
        return true;
    }

    private bool EnqueueEvents(IList<StreamEventWithPosition> items)
    {
        if (!items.Any()) return false;

        foreach (var streamEventWithPosition in items) _pausedEvents.Enqueue(streamEventWithPosition);

        return true;
    }

    /// <summary>
    /// It is async void because the client takes the drop handler as a plain callback. Channel
    /// write failures are logged, and the drop reason is handled after the Started = false report.
    /// </summary>
    private async void SubscriptionDropped(
        EventStoreClient.EventStoreCatchUpSubscription eventStoreCatchUpSubscription,
        EventStoreClient.SubscriptionDropReason subscriptionDropReason, Exception? exception
    )
    {
        _logger.LogDebug(
            "SubscriptionDropped, subscription StreamId:{StreamId}, subscription name:{SubscriptionName}, StreamName:{Name}, drop reason:{Reason}",
            eventStoreCatchUpSubscription.StreamId,
            eventStoreCatchUpSubscription.SubscriptionName,
            StreamName, subscriptionDropReason.ToString());

        eventStoreCatchUpSubscription.Stop();

        var writer = _streamChannel.GetWriter();

        var streamInfo = new ExperimentStreamChannelInfo()
        {
            StreamName = StreamName,
            StreamId = _streamId,
            Started = false
        };

        try
        {
            while (await writer.WaitToWriteAsync().ConfigureAwait(false))
            {
                if (writer.TryWrite(streamInfo))
                {

                    break;
                }
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "StreamInfo-ChannelWriter: didn't successfully wrote information from Measurement Stream: {StreamName}", StreamName);
        }
        await HandleDropReasonAsync(eventStoreCatchUpSubscription, subscriptionDropReason, exception).ConfigureAwait(false);
    }

    private async Task HandleDropReasonAsync(EventStoreClient.EventStoreCatchUpSubscription eventStoreCatchUpSubscription, EventStoreClient.SubscriptionDropReason subscriptionDropReason, Exception? exception)
    {

       

        // A user-initiated drop after Stop is logged at information level, and one without Stop is
        // logged as an error; neither restarts. The listed faults wait 10 seconds and then, unless
        // Stop was called meanwhile, start again from _lastSavePoint without awaiting. That
        // restart passes no buffer span, so it uses the one-second default. Any other reason is
        // only logged as an error.
        switch (subscriptionDropReason)
        {
            case EventStoreClient.SubscriptionDropReason.UserInitiated when ShouldDisconnect:
                LogRecoverable(eventStoreCatchUpSubscription, subscriptionDropReason, exception!);
                break;
            case EventStoreClient.SubscriptionDropReason.UserInitiated:
                LogError(eventStoreCatchUpSubscription, subscriptionDropReason, exception!);
                break;
            case EventStoreClient.SubscriptionDropReason.SubscribingError:
            case EventStoreClient.SubscriptionDropReason.ServerError:
            case EventStoreClient.SubscriptionDropReason.ConnectionClosed:
            case EventStoreClient.SubscriptionDropReason.CatchUpError:
            case EventStoreClient.SubscriptionDropReason.ProcessingQueueOverflow:
            case EventStoreClient.SubscriptionDropReason.EventHandlerException:
            case EventStoreClient.SubscriptionDropReason.Unknown:
                LogRecoverable(eventStoreCatchUpSubscription, subscriptionDropReason, exception!);
                await Task.Delay(TimeSpan.FromSeconds(10)).ConfigureAwait(false);
                if (ShouldDisconnect) break;
                StartAsync(_lastSavePoint, _streamId, _name).DoNotWait(_logger);
                break;
            default:
                LogError(eventStoreCatchUpSubscription, subscriptionDropReason, exception!);
                break;
        }
    }

    private void LogError(EventStoreClient.EventStoreCatchUpSubscription eventStoreCatchUpSubscription, EventStoreClient.SubscriptionDropReason subscriptionDropReason, Exception? exception)
    {
        _logger.LogError(exception,
            "StreamCatchupSubscription disconnected:  : \"{Hostname}\", Reason : \"{Reason}\", EventNumber : \"{EventNumber}\", Name : \"{Name}\"",
            _connection.ConnectionName, subscriptionDropReason, _lastSavePoint?.Position ?? 0,
            eventStoreCatchUpSubscription.StreamId
        );
    }

    private void LogRecoverable(EventStoreClient.EventStoreCatchUpSubscription eventStoreCatchUpSubscription, EventStoreClient.SubscriptionDropReason subscriptionDropReason, Exception? exception)
    {
        
        _logger.LogInformation(exception,
            "StreamCatchupSubscription dropped.: \"{Hostname}\", Reason : \"{Reason}\", EventNumber : \"{EventNumber}\", Name : \"{Name}\"",
            _connection.ConnectionName, subscriptionDropReason, _lastSavePoint?.Position ?? 0,
            eventStoreCatchUpSubscription.StreamId
        );
    }

    /// <summary>
    /// Called when the catch-up subscription has read up to the stream end. The live marker goes
    /// through the same pipeline as events, so the live callback fires only after the events queued
    /// before it are processed and their position saved.
    /// </summary>
    private void EventstoreLiveProcessingStarted(EventStoreClient.EventStoreCatchUpSubscription e)
    {
        _logger.LogDebug("Steam {Name} is now live", _name);

        IsLive = true;

        _eventSubject.OnNext(new ResolvedEventWithType(null, new EventStoreClient.ResolvedEvent()));
    }

    private async Task EventAppearedAsync(EventStoreClient.EventStoreCatchUpSubscription subscription,
        EventStoreClient.ResolvedEvent resolvedEvent)
    {
        Type eventType = null;
        try
        {
            // A missing event or an unknown type leaves eventType null, and such an event is ignored
            // without reaching the pipeline.
            if (resolvedEvent.Event != null) eventType = _typeResolver[resolvedEvent.Event.EventType];
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Event-Type {@Event} could not be assigned to any known Type",
                resolvedEvent.Event?.EventType);
        }

        if (eventType == null)
        {
            _logger.LogWarning("Ignoring Event of Type {ResolvedEvent}. No Type to convert to",
                resolvedEvent.Event?.EventType);
            return;
        }

        // Back-pressure: beyond 500 queued items this handler waits in one-second steps and logs
        // each time. Its task completes only once a drain brings the queue to 500 or fewer.
        _eventSubject.OnNext(new ResolvedEventWithType(eventType, resolvedEvent));
        while (_pausedEvents.Count > 500)
        {
            await Task.Delay(1000).ConfigureAwait(false);
            _logger.LogInformation(
                "QueueSize-Limit exceeded for Subscription {SubscriptionName}. Waiting for Queue of {NumberOfElements} elements to be processed",
                subscription.SubscriptionName, _pausedEvents.Count);
        }
    }

    /// <summary>
    /// Drains _pausedEvents into one list, after any batch kept from a failed run. It skips the
    /// live marker and repeats of the last accepted event id. Each added item carries a copy of the
    /// save point as it stood after that item, and _lastSavePoint ends at the newest item. The
    /// processor gets the list once. Only on success is the kept batch cleared, the position saved
    /// and the callbacks run. Returns the count of new items, or 0 when skipped or on failure.
    /// </summary>
    private async Task<int> ProcessEventsAsync()
    {
        if (_dequeueRunning) return 0;
        if (!_pausedEvents.Any()) return 0;

        try
        {
            await _isAvailable.WaitAsync().ConfigureAwait(false);
            if (_startChunkCallback != null) await _startChunkCallback().ConfigureAwait(false);
            _dequeueRunning = true;

            var counter = 0;
            var items = _unprocessedItems;
            var sendIsLive = _unsentIsLive;
            while (!_pausedEvents.IsEmpty)
            {
                if (_pausedEvents.TryDequeue(out var item))
                {
                    // Take a queue of A(5), A(5), the marker and B(6), with a last id other than
                    // A's. It yields A and B with a warning for the second A, a counter of 2, and
                    // the live callback after saving position 6. Only a repeat of the id just
                    // accepted is caught.
                    if (item.Position == -1)
                        sendIsLive = true;
                    else if (_lastSavePoint.LastProcessedId != item.Event.EventId)
                    {
                        _lastSavePoint.Position = item.Position;
                        _lastSavePoint.LastProcessedId = item.Event.EventId;

                        items.Add(new PositionWithStreamData(
                            item.Event,
                            new PositionSavePoint
                            {
                                Id = _lastSavePoint.Id,
                                Position = _lastSavePoint.Position,
                                LastProcessedId = _lastSavePoint.LastProcessedId
                            }));

                        counter++;
                    }
                    else
                    {
                        _logger.LogWarning("Received Event more than once. EventId: {EventId}",
                            item.Event.EventId);
                    }
                }
            }

            // The processor runs once per drained batch, even when every item was a duplicate or
            // the live marker, in which case the list holds only what a batch that threw left.
            _unsentIsLive = sendIsLive;
            await _eventProcessor(items).ConfigureAwait(false);
            _unprocessedItems = new List<PositionWithStreamData>();
            _unsentIsLive = false;

            _logger.LogTrace("Processed {Count} Events. Position : {@LastSavePoint}", counter, _lastSavePoint);

            // The position is saved only after the processor returns. If it throws, the catch
            // below skips saving, the stored position still points at the last saved batch, and
            // the batch is handed to the processor again with the next one.
            if (_positionUpdater != null)
                await _positionUpdater(_lastSavePoint).ConfigureAwait(false);
            else
                _logger.LogDebug("No position updater to save position : {@LastSavePoint} (Disposal)",
                    _lastSavePoint);

            // Position is nullable, and without one the previous count stays. Starting with 41
            // available, a saved position of 57 raises available to 57.
            NumberOfEventsProcessed = _lastSavePoint.Position ?? NumberOfEventsProcessed;

            if (NumberOfEventsAvailable < NumberOfEventsProcessed)
                NumberOfEventsAvailable = NumberOfEventsProcessed;

            if (_endChunkCallback != null) await _endChunkCallback().ConfigureAwait(false);
            if (sendIsLive && _isLiveCallback != null) await _isLiveCallback().ConfigureAwait(false);


            return counter;
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Unhandled Exception in ProcessEventsAsync");
            return 0;
        }
        finally
        {
            _dequeueRunning = false;
            _isAvailable.Release();
        }
    }
}

/// <summary>
/// Carries a delivered event with the type resolved for it. A null type marks the switch to live
/// processing.
/// </summary>
public class ResolvedEventWithType
{
    public ResolvedEventWithType(Type type, EventStoreClient.ResolvedEvent @event)
    {
        Type = type;
        Event = @event;
    }

    public Type Type { get; set; }
    public EventStoreClient.ResolvedEvent Event { get; set; }
}

/// <summary>
/// A queued pipeline item: the event's number in the stream and its deserialized form, or position
/// -1 with a null event for the live marker.
/// </summary>
public class StreamEventWithPosition
{
    public StreamEventWithPosition(long position, IStreamEvent @event)
    {
        Position = position;
        Event = @event;
    }

    public long Position { get; set; }
    public IStreamEvent Event { get; set; }
}
