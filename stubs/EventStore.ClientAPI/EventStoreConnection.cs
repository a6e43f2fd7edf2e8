// Stand-in for EventStore.ClientAPI's connection (the client package cannot be had): the connection
// joins the in-process store (EventStoreServer) named by the host of its URI.
using System.Net;
using EventStore.ClientAPI.SystemData;

namespace EventStore.ClientAPI
{
    public interface IEventStoreConnection : IDisposable
    {
        string ConnectionName { get; }

        Task ConnectAsync();
        void Close();

        Task<WriteResult> AppendToStreamAsync(string stream, long expectedVersion, IEnumerable<EventData> events);
        Task<DeleteResult> DeleteStreamAsync(string stream, long expectedVersion);
        Task<EventReadResult> ReadEventAsync(string stream, long eventNumber, bool resolveLinkTos);
        Task<StreamEventsSlice> ReadStreamEventsForwardAsync(string stream, long start, int count, bool resolveLinkTos);
        Task<StreamEventsSlice> ReadStreamEventsBackwardAsync(string stream, long start, int count, bool resolveLinkTos);
        Task<StreamMetadataResult> GetStreamMetadataAsync(string stream);
        Task<WriteResult> SetStreamMetadataAsync(string stream, long expectedMetastreamVersion, StreamMetadata metadata);

        Task<EventStoreSubscription> SubscribeToStreamAsync(string stream, bool resolveLinkTos,
            Func<EventStoreSubscription, ResolvedEvent, Task> eventAppeared,
            Action<EventStoreSubscription, SubscriptionDropReason, Exception>? subscriptionDropped = null,
            UserCredentials? userCredentials = null);

        EventStoreStreamCatchUpSubscription SubscribeToStreamFrom(string stream, long? lastCheckpoint,
            CatchUpSubscriptionSettings settings,
            Func<EventStoreCatchUpSubscription, ResolvedEvent, Task> eventAppeared,
            Action<EventStoreCatchUpSubscription>? liveProcessingStarted = null,
            Action<EventStoreCatchUpSubscription, SubscriptionDropReason, Exception>? subscriptionDropped = null,
            UserCredentials? userCredentials = null);

        event EventHandler<ClientConnectionEventArgs> Connected;
        event EventHandler<ClientConnectionEventArgs> Disconnected;
        event EventHandler<ClientReconnectingEventArgs> Reconnecting;
        event EventHandler<ClientClosedEventArgs> Closed;
        event EventHandler<ClientErrorEventArgs> ErrorOccurred;
    }

    public static class EventStoreConnection
    {
        public static IEventStoreConnection Create(ConnectionSettings connectionSettings, Uri uri, string? connectionName = null) =>
            new InProcessConnection(connectionSettings, uri, connectionName ?? $"ES-{Guid.NewGuid()}");
    }

    internal sealed class InProcessConnection : IEventStoreConnection
    {
        private readonly object _gate = new();
        private readonly Uri _uri;
        private readonly List<ISubscriptionDrop> _subscriptions = new();
        private EventStoreServer? _server;
        private string? _key;
        private bool _closed;

        public InProcessConnection(ConnectionSettings settings, Uri uri, string connectionName)
        {
            Settings = settings;
            _uri = uri;
            ConnectionName = connectionName;
        }

        /// <summary>
        /// Nothing here reads these settings, so timeouts, retries, heartbeats and default
        /// credentials have no effect, unlike the EventStore client, which works by them.
        /// </summary>
        public ConnectionSettings Settings { get; }
        public string ConnectionName { get; }

        public event EventHandler<ClientConnectionEventArgs>? Connected;
        public event EventHandler<ClientConnectionEventArgs>? Disconnected;
        public event EventHandler<ClientClosedEventArgs>? Closed;
#pragma warning disable CS0067 // in process there is no network to lose, so no reconnect and no connection error
        public event EventHandler<ClientReconnectingEventArgs>? Reconnecting;
        public event EventHandler<ClientErrorEventArgs>? ErrorOccurred;
#pragma warning restore CS0067

        public Task ConnectAsync()
        {
            lock (_gate)
            {
                if (_closed) throw new ObjectDisposedException(ConnectionName);
                if (_server != null) throw new InvalidOperationException($"EventStoreConnection '{ConnectionName}' is already active.");
                _key = EventStoreServer.KeyOf(_uri.Host);
                _server = EventStoreServer.Acquire(_key);
            }

            Connected?.Invoke(this, new ClientConnectionEventArgs(this, RemoteEndPoint));
            return Task.CompletedTask;
        }

        public void Close()
        {
            List<ISubscriptionDrop> subscriptions;
            lock (_gate)
            {
                if (_closed) return;
                _closed = true;
                subscriptions = _subscriptions.ToList();
                _subscriptions.Clear();
            }

            foreach (var subscription in subscriptions) subscription.Drop(SubscriptionDropReason.ConnectionClosed, null);
            if (_key == null) return;
            EventStoreServer.Release(_key);
            Disconnected?.Invoke(this, new ClientConnectionEventArgs(this, RemoteEndPoint));
            Closed?.Invoke(this, new ClientClosedEventArgs(this, "Connection close requested by client."));
        }

        public void Dispose() => Close();

        private EndPoint RemoteEndPoint =>
            IPAddress.TryParse(_key, out var ip) ? new IPEndPoint(ip, _uri.Port) : new DnsEndPoint(_uri.Host, _uri.Port);

        private EventStoreServer Server
        {
            get
            {
                lock (_gate)
                {
                    if (_server == null || _closed)
                        throw new InvalidOperationException($"EventStoreConnection '{ConnectionName}' is not active.");
                    return _server;
                }
            }
        }

        // The work is done at once in process; faults come back through the task as the client's do.
        private static Task<T> Run<T>(Func<T> operation)
        {
            try
            {
                return Task.FromResult(operation());
            }
            catch (Exception ex)
            {
                return Task.FromException<T>(ex);
            }
        }

        public Task<WriteResult> AppendToStreamAsync(string stream, long expectedVersion, IEnumerable<EventData> events) =>
            Run(() => Server.AppendToStream(stream, expectedVersion, events));

        public Task<DeleteResult> DeleteStreamAsync(string stream, long expectedVersion) =>
            Run(() => Server.DeleteStream(stream, expectedVersion));

        public Task<EventReadResult> ReadEventAsync(string stream, long eventNumber, bool resolveLinkTos) =>
            Run(() => Server.ReadEvent(stream, eventNumber, resolveLinkTos));

        public Task<StreamEventsSlice> ReadStreamEventsForwardAsync(string stream, long start, int count, bool resolveLinkTos) =>
            Run(() => Server.ReadForward(stream, start, count, resolveLinkTos));

        public Task<StreamEventsSlice> ReadStreamEventsBackwardAsync(string stream, long start, int count, bool resolveLinkTos) =>
            Run(() => Server.ReadBackward(stream, start, count, resolveLinkTos));

        public Task<StreamMetadataResult> GetStreamMetadataAsync(string stream) =>
            Run(() => Server.GetStreamMetadata(stream));

        public Task<WriteResult> SetStreamMetadataAsync(string stream, long expectedMetastreamVersion, StreamMetadata metadata) =>
            Run(() => Server.SetStreamMetadata(stream, expectedMetastreamVersion, metadata));

        /// <summary>
        /// userCredentials is never used by either subscription here, unlike the EventStore client,
        /// which sends them to the server so that it can check the rights on the stream.
        /// </summary>
        public Task<EventStoreSubscription> SubscribeToStreamAsync(string stream, bool resolveLinkTos,
            Func<EventStoreSubscription, ResolvedEvent, Task> eventAppeared,
            Action<EventStoreSubscription, SubscriptionDropReason, Exception>? subscriptionDropped = null,
            UserCredentials? userCredentials = null) =>
            Run<EventStoreSubscription>(() =>
            {
                var subscription = new VolatileSubscription(Server, stream, resolveLinkTos, eventAppeared, subscriptionDropped, Forget);
                Track(subscription);
                subscription.Start();
                return subscription;
            });

        public EventStoreStreamCatchUpSubscription SubscribeToStreamFrom(string stream, long? lastCheckpoint,
            CatchUpSubscriptionSettings settings,
            Func<EventStoreCatchUpSubscription, ResolvedEvent, Task> eventAppeared,
            Action<EventStoreCatchUpSubscription>? liveProcessingStarted = null,
            Action<EventStoreCatchUpSubscription, SubscriptionDropReason, Exception>? subscriptionDropped = null,
            UserCredentials? userCredentials = null)
        {
            var subscription = new EventStoreStreamCatchUpSubscription(Server, stream, lastCheckpoint, settings,
                eventAppeared, liveProcessingStarted, subscriptionDropped, Forget);
            Track(subscription);
            subscription.Start();
            return subscription;
        }

        private void Track(ISubscriptionDrop subscription)
        {
            lock (_gate) _subscriptions.Add(subscription);
        }

        private void Forget(ISubscriptionDrop subscription)
        {
            lock (_gate) _subscriptions.Remove(subscription);
        }
    }
}
