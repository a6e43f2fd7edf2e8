/*
 * Hosted service that ties MQTT subscriptions to stream sessions. On start it registers three
 * handlers with the broker connection, starts the broker, and then runs a one-minute memory
 * heartbeat until the host stops. A subscription creates a session keyed by client id and the
 * topic's last segment when the collector has that stream; otherwise it is parked as pending until
 * the collector reports the stream, and then StartSessions creates it. Disconnects drop the
 * client's pending entries and dispose its sessions, and published messages are decoded as
 * MessagePack requests and passed to the matching session.
 */
namespace RenneTra.Server
{
    using System.Collections.Concurrent;
    using System.Reactive.Linq;
    using RenneTra.Server.Mqtt;
    using RenneTra.Shared;
    using RenneTra.Shared.Data.Request;
    using MessagePack;
    using Microsoft.Extensions.Hosting;
    using Microsoft.Extensions.Logging;

    public sealed class StreamServer : BackgroundService
    {
        /// <summary>
        /// At most one session per client id and stream name; CreateSession's GetOrAdd keeps a
        /// repeat subscription from replacing a running session.
        /// </summary>
        private readonly ConcurrentDictionary<SessionKey, IServerSession>
            _sessions = new();

        /// <summary>
        /// Subscriptions whose stream didn't exist yet; the value is the stream name they wait for.
        /// </summary>
        private readonly ConcurrentDictionary<SessionKey, string>
            _pendingSessions = new();

        private readonly IStreamCollector _collector;

        private readonly ILogger<StreamServer> _logger;

        private readonly IFactory<IServerSession, ServerSessionConfig> _sessionFactory;

        private readonly IMqttServerConnection _mqttServerConnection;

        private readonly IDisposable _streamsAddedSubscription;

        /// <summary>
        /// 1024 × 1024, so a total of 5242880 bytes is logged as 5.000.
        /// </summary>
        private const double BytesDivider = 1048576;

        public StreamServer(
            ILogger<StreamServer> logger,
            IStreamCollector collector,
            IFactory<IServerSession, ServerSessionConfig> sessionFactory,
            IMqttServerConnection mqttServerConnection)
        {
            _logger = logger;
            _collector = collector;
            _sessionFactory = sessionFactory;
            _mqttServerConnection = mqttServerConnection;

            // Select is lazy, and the empty Subscribe is what makes StartSessions run for each
            // stream name added. The subscription lives until Dispose.
            _streamsAddedSubscription = _collector.StreamsAdded.Select(
                this.StartSessions).Subscribe();
        }

        /// <summary>
        /// Returns true only to satisfy Select; the value is discarded.
        /// </summary>
        private bool StartSessions(string item)
        {
            // The matching keys are copied into a list before removal. Example: pending
            // {(c1,cam):"cam", (c2,cam):"cam", (c1,mic):"mic"} and "cam" added creates two
            // sessions, and (c1,mic) stays pending.
            foreach (var key in _pendingSessions
                         .Where(value => value.Value == item).Select(key => key.Key).ToList())
            {
                _logger.LogInformation(
                    "Starting pending Session. SessionKey:{SessionKey}",
                    key);
                // The stream name is passed as the topic; having no "/", GetStreamName returns it
                // unchanged, so the key matches the pending one.
                CreateSession(key.ClientId, key.StreamName);
                _pendingSessions.Remove(key, out _);
            }

            return true;
        }

        public override void Dispose()
        {
            _streamsAddedSubscription.Dispose();

            base.Dispose();
        }

        /// <summary>
        /// A copy, so callers can enumerate it while sessions come and go.
        /// </summary>
        public Dictionary<SessionKey, IServerSession> Sessions => _sessions.ToDictionary(
            item => item.Key,
            item => item.Value);

        public override async Task StartAsync(CancellationToken cancellationToken)
        {
            _logger.LogInformation("Starting MQTT-Service");

            try
            {
                // Handlers are registered before the broker starts, so no connection event arrives
                // before they are in place.
                _mqttServerConnection.RegisterTopicSubscribed(this.HandleClientSubscribedAsync);
                _mqttServerConnection.RegisterClientDisconnected(this.HandleClientDisconnectedAsync);
                _mqttServerConnection.RegisterMessageReceived(this.HandleMessageAsync);

                await _mqttServerConnection
                    .StartAsync(cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Unhandled Error in starting MQTT-Service");

                // Rethrown so the host fails to start rather than running without a broker.
                throw;
            }

            _logger.LogInformation("MQTT-Service started");

            // Starts ExecuteAsync, the memory heartbeat, which runs until the host stops.
            await base.StartAsync(cancellationToken).ConfigureAwait(false);
        }

        private async Task HandleClientSubscribedAsync(ClientSubscribedTopicEvent arg)
        {
            // Example: client "c1" subscribing to "site/cam/front" gets key ("c1", "front") and
            // waits for stream "front".
            var sessionKey = GetSessionKey(arg.ClientId, arg.Topic);

            var streamName = GetStreamName(arg.Topic);

            if (_collector.StreamExists(streamName))
            {
                this.CreateSession(arg.ClientId, arg.Topic);
            }
            else
            {
                _logger.LogInformation(
                    "{SessionKey} -> Creating pending Session. ClientId:{ClientId}, Topic: {Topic}",
                    sessionKey,
                    arg.ClientId,
                    arg.Topic);

                // TryAdd ignores a second pending subscription with the same key.
                _pendingSessions.TryAdd(sessionKey, streamName);
            }
        }

        private void CreateSession(string clientId, string topic)
        {
            _logger.LogTrace(
                "Checking Session. ClientId:{ClientId}, Topic: {Topic}",
                clientId,
                topic);

            var sessionKey = GetSessionKey(clientId, topic);

            // The state object is passed to GetOrAdd rather than captured, and the factory runs
            // only when the key is missing, so an existing session is left as it is.
            _ = _sessions.GetOrAdd(
                sessionKey,
                (key, factory) =>
                {
                    factory.Logger.LogInformation(
                        "{SessionKey} -> Creating new Session. ClientId:{ClientId}, Topic: {Topic}",
                        key,
                        factory.ClientId,
                        factory.Topic);

                    var streamName = GetStreamName(factory.Topic);

                    var config = new ServerSessionConfig(
                        factory.Collector.GetStream(streamName),
                        key);

                    var result = factory.SessionFactory.Create(config);

                    return result.Value;
                },
                new
                {
                    Topic = topic,
                    ClientId = clientId,
                    Collector = _collector,
                    SessionFactory = _sessionFactory,
                    Logger = _logger
                });
        }

        private async Task HandleClientDisconnectedAsync(ClientDisconnected arg)
        {
            _logger.LogInformation(
                "Client disconnected. ConnectionDetails: {@ConnectionDetails}",
                arg);

            // Pending entries are dropped first, so a stream added later doesn't start a session
            // for a client that is gone.
            foreach (var pendingKey in _pendingSessions.Keys
                         .Where(item => item.ClientId == arg.ClientId).ToList())
            {
                _pendingSessions.TryRemove(pendingKey, out _);
            }

            var sessionsToRemove = _sessions
                .Keys.Where(
                    item => item.ClientId == arg.ClientId)
                .ToList();

            foreach (var key in sessionsToRemove)
            {
                // Only the caller that actually removed a session disposes it, so a session is
                // never disposed twice here.
                if (_sessions.Remove(key, out var server))
                {
                    _logger.LogTrace("{SessionKey} -> Removing Session. ", key);

                    await server.DisposeAsync().ConfigureAwait(false);
                }
            }
        }

        private async Task HandleMessageAsync(ApplicationMessageEvent arg)
        {
            try
            {
                _logger.LogTrace(
                    "Got new Message. ClientId:{ClientId}, Topic: {Topic}, Contend-Type: {ContendType}",
                    arg.ClientId,
                    arg.Topic,
                    arg.ContentType);

                // Messages the server injected through PublishAsync carry its own client id and
                // are ignored without a verdict.
                if (arg.ClientId == _mqttServerConnection.ClientId)
                {
                    _logger.LogTrace(
                        "Don't handle Messages from Server.");

                    return;
                }

                var sessionKey = GetSessionKey(arg.ClientId, arg.Topic);

                // Publishes before the subscription has a session are dropped without a verdict.
                if (!_sessions.TryGetValue(
                        sessionKey,
                        out var value))
                {
                    _logger.LogWarning(
                        "Could not find running Session. If this is the first Message after connecting it can be safely ignored. ClientId:{ClientId}, Topic:{Topic}",
                        arg.ClientId,
                        arg.Topic);

                    return;
                }

                // The payload is read as the IRenneTraRequest interface, and the switch picks the
                // handling by the concrete type.
                var deserialized = MessagePackSerializer.Deserialize<IRenneTraRequest>(arg.Payload);

                switch (deserialized)
                {
                    case AcknowledgeRequest request:
                        _logger.LogTrace(
                            "{SessionKey} -> Got Acknowledgement-Request",
                            value.Key);
                        // The verdict is set only after the session has handled the
                        // acknowledgement; if AcknowledgeAsync throws, the catch logs it and no
                        // verdict is set.
                        await value.AcknowledgeAsync(request).ConfigureAwait(false);
                        arg.MessageHandledSuccessful();
                        break;
                    case ErrorRequest request:
                        _logger.LogError(
                            new Exception(request.ErrorMessage) { Source = request.ErrorSource },
                            "{SessionKey} -> Got Error-Request",
                            value.Key);
                        arg.MessageHandledSuccessful();
                        break;
                    case StartStreamRequest:
                        _logger.LogTrace("Got Start-Stream-Request");
                        arg.MessageHandledSuccessful();
                        break;
                    default:
                        // The verdict is set before throwing, because the throw ends up in the
                        // catch below, which only logs.
                        arg.MessageHandledUnSuccessful();
                        throw new ArgumentOutOfRangeException(nameof(deserialized));
                }
            }
            catch (Exception e)
            {
                // Deserialization failures also land here and leave the message without a verdict.
                _logger.LogError(
                    e,
                    "Unhandled Exception in processing Message. Argument: {@Argument}",
                    arg);
            }
        }

        private static SessionKey GetSessionKey(
            string clientId,
            string topic)
        {
            return new(clientId, GetStreamName(topic));
        }

        private static string GetStreamName(string topic)
        {
            // Takes the segment after the last "/": "a/b/video" gives "video", a topic without "/"
            // is returned whole, and "a/b/" gives an empty name.
            return topic.Split("/").Last();
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // Cancellation during the delay is caught below, after which this check ends the loop.
            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    this.LogMemoryInformation();

                    await Task.Delay(
                        TimeSpan.FromMinutes(1),
                        stoppingToken).ConfigureAwait(false);
                }
                catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested)
                {
                    // The host is stopping.
                }
                catch (Exception ex)
                {
                    // Any other error is logged and the loop keeps going, so the heartbeat
                    // survives a failed log call.
                    _logger.LogError("An error occurred: {Exception}", ex);
                }
            }
        }

        private void LogMemoryInformation()
        {
            // false: the reading does not force a garbage collection first.
            var totalMemory = GC.GetTotalMemory(false);
            var memoryLoad = GC.GetGCMemoryInfo();

            _logger.LogInformation(
                "Heartbeat for service {ServiceName}: Total {Total} KB, heap size: {HeapSize} KB, memory load: {MemoryLoad} KB.",
                "MQTT-Server",
                $"{totalMemory / BytesDivider:N3}",
                $"{memoryLoad.HeapSizeBytes / BytesDivider:N3}",
                $"{memoryLoad.MemoryLoadBytes / BytesDivider:N3}");
        }
    }
}
