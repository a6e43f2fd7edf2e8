// Stand-in for EventStore.ClientAPI's subscriptions (the client package cannot be had): volatile
// subscriptions get the events appended after they start, catch-up subscriptions read the stream
// from a checkpoint first and then go live; both hand events over one at a time, in order, and
// report their end once through the dropped callback.
using System.Threading.Channels;

namespace EventStore.ClientAPI
{
    internal interface ISubscriptionDrop
    {
        void Drop(SubscriptionDropReason reason, Exception? exception);
    }

    /// <summary>Delivery shared by both kinds: a queue of events, one handler call at a time.</summary>
    internal sealed class Delivery
    {
        private readonly Channel<ResolvedEvent> _queue = Channel.CreateUnbounded<ResolvedEvent>();
        private int _dropped;

        public Delivery(EventStoreServer server, string stream, bool resolveLinkTos, int maxQueueSize, ISubscriptionDrop owner)
        {
            Server = server;
            Listener = new StreamListener(stream, resolveLinkTos, @event =>
            {
                _queue.Writer.TryWrite(@event);
                if (_queue.Reader.Count > maxQueueSize) owner.Drop(SubscriptionDropReason.ProcessingQueueOverflow, null);
            });
        }

        public EventStoreServer Server { get; }
        public StreamListener Listener { get; }
        public ChannelReader<ResolvedEvent> Queue => _queue.Reader;
        public bool IsDropped => Volatile.Read(ref _dropped) == 1;
        public SubscriptionDropReason Reason { get; private set; }
        public Exception? Exception { get; private set; }

        /// <summary>The first drop wins; it stops the listening and ends the queue.</summary>
        public bool TryDrop(SubscriptionDropReason reason, Exception? exception)
        {
            if (Interlocked.Exchange(ref _dropped, 1) == 1) return false;
            Reason = reason;
            Exception = exception;
            Server.StopListening(Listener);
            _queue.Writer.TryComplete();
            return true;
        }
    }

    public abstract class EventStoreSubscription : IDisposable
    {
        protected EventStoreSubscription(string streamId)
        {
            StreamId = streamId;
        }

        public string StreamId { get; }
        /// <summary>
        /// In this stub it is updated after each handled event, whereas in the client it holds the
        /// stream's last event number at the time the subscription was confirmed and does not
        /// advance.
        /// </summary>
        public long? LastEventNumber { get; protected set; }

        public abstract void Unsubscribe();

        public void Close() => Unsubscribe();

        public void Dispose() => Unsubscribe();
    }

    internal sealed class VolatileSubscription : EventStoreSubscription, ISubscriptionDrop
    {
        private readonly Delivery _delivery;
        private readonly Func<EventStoreSubscription, ResolvedEvent, Task> _eventAppeared;
        private readonly Action<EventStoreSubscription, SubscriptionDropReason, Exception>? _dropped;
        private readonly Action<ISubscriptionDrop> _forget;

        public VolatileSubscription(EventStoreServer server, string stream, bool resolveLinkTos,
            Func<EventStoreSubscription, ResolvedEvent, Task> eventAppeared,
            Action<EventStoreSubscription, SubscriptionDropReason, Exception>? dropped, Action<ISubscriptionDrop> forget)
            : base(stream)
        {
            _delivery = new Delivery(server, stream, resolveLinkTos, int.MaxValue, this);
            _eventAppeared = eventAppeared;
            _dropped = dropped;
            _forget = forget;
        }

        public void Start()
        {
            _delivery.Server.Listen(_delivery.Listener);
            _ = Task.Run(RunAsync);
        }

        private async Task RunAsync()
        {
            await foreach (var @event in _delivery.Queue.ReadAllAsync().ConfigureAwait(false))
            {
                if (_delivery.IsDropped) break;
                try
                {
                    await _eventAppeared(this, @event).ConfigureAwait(false);
                    LastEventNumber = @event.OriginalEventNumber;
                }
                catch (Exception ex)
                {
                    Drop(SubscriptionDropReason.EventHandlerException, ex);
                    break;
                }
            }

            _forget(this);
            _dropped?.Invoke(this, _delivery.Reason, _delivery.Exception!);
        }

        public void Drop(SubscriptionDropReason reason, Exception? exception) => _delivery.TryDrop(reason, exception);

        public override void Unsubscribe() => Drop(SubscriptionDropReason.UserInitiated, null);
    }

    public abstract class EventStoreCatchUpSubscription
    {
        protected EventStoreCatchUpSubscription(string streamId, string subscriptionName)
        {
            StreamId = streamId;
            SubscriptionName = subscriptionName;
        }

        public string StreamId { get; }
        public string SubscriptionName { get; }

        /// <summary>Stops without waiting; the dropped callback then reports UserInitiated.</summary>
        public abstract void Stop();
    }

    public class EventStoreStreamCatchUpSubscription : EventStoreCatchUpSubscription, ISubscriptionDrop
    {
        private readonly Delivery _delivery;
        private readonly CatchUpSubscriptionSettings _settings;
        private readonly Func<EventStoreCatchUpSubscription, ResolvedEvent, Task> _eventAppeared;
        private readonly Action<EventStoreCatchUpSubscription>? _liveProcessingStarted;
        private readonly Action<EventStoreCatchUpSubscription, SubscriptionDropReason, Exception>? _dropped;
        private readonly Action<ISubscriptionDrop> _forget;
        private long _lastProcessed;

        internal EventStoreStreamCatchUpSubscription(EventStoreServer server, string stream, long? lastCheckpoint,
            CatchUpSubscriptionSettings settings, Func<EventStoreCatchUpSubscription, ResolvedEvent, Task> eventAppeared,
            Action<EventStoreCatchUpSubscription>? liveProcessingStarted,
            Action<EventStoreCatchUpSubscription, SubscriptionDropReason, Exception>? dropped, Action<ISubscriptionDrop> forget)
            : base(stream, settings.SubscriptionName)
        {
            _delivery = new Delivery(server, stream, settings.ResolveLinkTos, settings.MaxLiveQueueSize, this);
            _settings = settings;
            _lastProcessed = lastCheckpoint ?? -1;
            _eventAppeared = eventAppeared;
            _liveProcessingStarted = liveProcessingStarted;
            _dropped = dropped;
            _forget = forget;
        }

        internal void Start() => _ = Task.Run(RunAsync);

        private async Task RunAsync()
        {
            try
            {
                // Reads the history in batches until a batch ends the stream and the store confirms
                // that nothing was appended since, then listens from there on.
                var live = false;
                while (!_delivery.IsDropped && !live)
                {
                    var slice = _delivery.Server.ReadForward(StreamId, _lastProcessed + 1, _settings.ReadBatchSize, _settings.ResolveLinkTos);
                    foreach (var @event in slice.Events)
                    {
                        if (_delivery.IsDropped || !await HandOverAsync(@event).ConfigureAwait(false)) break;
                    }

                    live = slice.IsEndOfStream && !_delivery.IsDropped && _delivery.Server.ListenFrom(_delivery.Listener, _lastProcessed);
                }

                if (live && !_delivery.IsDropped)
                {
                    _liveProcessingStarted?.Invoke(this);
                    await foreach (var @event in _delivery.Queue.ReadAllAsync().ConfigureAwait(false))
                    {
                        if (_delivery.IsDropped) break;
                        if (@event.OriginalEventNumber <= _lastProcessed) continue;
                        if (!await HandOverAsync(@event).ConfigureAwait(false)) break;
                    }
                }
            }
            catch (Exception ex)
            {
                Drop(SubscriptionDropReason.CatchUpError, ex);
            }

            _delivery.Server.StopListening(_delivery.Listener);
            _forget(this);
            _dropped?.Invoke(this, _delivery.Reason, _delivery.Exception!);
        }

        private async Task<bool> HandOverAsync(ResolvedEvent @event)
        {
            try
            {
                await _eventAppeared(this, @event).ConfigureAwait(false);
                Interlocked.Exchange(ref _lastProcessed, @event.OriginalEventNumber);
                return true;
            }
            catch (Exception ex)
            {
                Drop(SubscriptionDropReason.EventHandlerException, ex);
                return false;
            }
        }

        public void Drop(SubscriptionDropReason reason, Exception? exception) => _delivery.TryDrop(reason, exception);

        public override void Stop() => Drop(SubscriptionDropReason.UserInitiated, null);
    }
}
