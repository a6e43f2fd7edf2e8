/*
 * Runs a real MQTT broker (a StreamServer over an MqttServerConnection) and a StreamClient against
 * each other on a free loopback port. One test checks ordered delivery with acknowledgement; the
 * other checks that a client which leaves before its stream is registered leaves no session
 * behind. Every logger comes from the _log ErrorLog. xunit creates a fresh ErrorLog for each test,
 * and it keeps only Error-level entries, so a test can assert that nothing failed along the way.
 * TestServer.StartAsync builds the server side and CreateClient builds the client side, and every
 * wait is bounded by Patience.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Text;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using RenneTra.Client;
using RenneTra.Client.Mqtt;
using RenneTra.Server;
using RenneTra.Server.Mqtt;
using RenneTra.Shared.Data;

namespace NorraVio.Tests.RenneTra;

/// <summary>
/// The stream library end to end: the NorraVio side (StreamServer with its embedded broker on
/// loopback) and the SollaRix side (a StreamClient from its factory) over real MQTT.
/// </summary>
public class StreamServerClientTests
{
    private const string UserName = "stream-user";
    private const string Password = "stream-password";
    /// <summary>
    /// Upper bound for every wait. WaitUntilAsync simply stops at this limit without failing, which
    /// leaves the asserts after it to report the problem.
    /// </summary>
    private static readonly TimeSpan Patience = TimeSpan.FromSeconds(30);

    public record Reading(int Number, string Text);

    [Fact]
    public async Task Client_started_before_the_server_connects_and_receives_the_stream_in_order()
    {
        // The port is chosen before any server exists, so the client can be started against it
        // while nothing listens yet.
        var port = FreeLoopbackPort();
        await using var client = CreateClient(port, "readings", TimeSpan.FromMilliseconds(200));
        var connected = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        // Subscribed before StartAsync, so the first connected state cannot be missed.
        using var connection = client.ConnectionStateObservable
            .Where(state => state.IsConnected)
            .Subscribe(_ => connected.TrySetResult());
        var received = new ConcurrentQueue<StreamItem>();
        var allReceived = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        // The 25th item completes allReceived, which matches the 10 plus 15 items added below.
        using var subscription = AcknowledgeEach(client, item =>
        {
            received.Enqueue(item);
            if (received.Count == 25) allReceived.TrySetResult();
        });

        await client.StartAsync(CancellationToken.None);

        // No broker listens yet: the client keeps trying without connecting.
        await Task.Delay(TimeSpan.FromSeconds(1));
        Assert.False(connected.Task.IsCompleted);

        await using var server = await TestServer.StartAsync(port, _log);
        await connected.Task.WaitAsync(Patience);

        // The client subscribed before the stream existed; the server starts its session once the
        // stream is registered. Some items wait in the stream, the rest follow while it is read.
        var stream = server.Collector.RegisterStream("readings", capacity: 100, warningAtCapacity: 90);
        for (var i = 1; i <= 10; i++)
            await stream.AddItemAsync(StreamItem.Create(new Reading(i, $"reading {i}")));
        await Task.Delay(200);
        for (var i = 11; i <= 25; i++)
            await stream.AddItemAsync(StreamItem.Create(new Reading(i, $"reading {i}")));

        await allReceived.Task.WaitAsync(Patience);

        var items = received.ToList();
        // Ids start at 1 and run without gaps in the order the items were added; each payload is
        // UTF-8 JSON that turns back into a Reading.
        Assert.Equal(Enumerable.Range(1, 25).Select(i => (ulong)i), items.Select(i => i.StreamItemId.Id));
        var readings = items.Select(i => JsonConvert.DeserializeObject<Reading>(Encoding.UTF8.GetString(i.Item))!).ToList();
        Assert.Equal(Enumerable.Range(1, 25), readings.Select(r => r.Number));
        Assert.Equal("reading 25", readings[^1].Text);
        // EndsWith checks only the nested record's type name, whatever prefix comes before it.
        Assert.All(items, i => Assert.EndsWith("StreamServerClientTests.Reading", i.ItemType));

        // Every item was acknowledged, so nothing is left in the server's queue.
        await WaitUntilAsync(() => stream.LastState.ItemsTransferred == 25);
        Assert.Equal(0UL, stream.LastState.ItemsInQueue);
        Assert.Null(stream.TransferringItem);
        // Errors holds anything the broker, the client or the stream logged at Error level or
        // above during the run.
        Assert.Empty(_log.Errors);
    }

    [Fact]
    public async Task A_client_gone_before_its_stream_is_registered_gets_no_session()
    {
        var port = FreeLoopbackPort();
        await using var server = await TestServer.StartAsync(port, _log);
        var client = CreateClient(port, "late", TimeSpan.FromMilliseconds(200));
        // Taken before StartAsync; FirstAsync completes the task on the first connected state
        // only.
        var connected = client.ConnectionStateObservable.Where(state => state.IsConnected).FirstAsync().ToTask();
        await client.StartAsync(CancellationToken.None);
        await connected.WaitAsync(Patience);
        // The subscription, then the disconnect, reach the server in their own time.
        await Task.Delay(500);
        // Disposed explicitly rather than with await using, so the client is gone before the
        // stream is registered.
        await client.DisposeAsync();
        await Task.Delay(500);

        // The first test shows that a session starts once a subscribed client's stream is
        // registered, so an empty Sessions here shows the departed client was dropped.
        server.Collector.RegisterStream("late", capacity: 10, warningAtCapacity: 9);

        Assert.Empty(server.Sessions);
    }

    private readonly ErrorLog _log = new();

    /// <summary>
    /// Each client gets a new Guid as its client id and logs in with the credentials of the
    /// broker's only user; Value is read straight from the factory's result.
    /// </summary>
    private IStreamClient CreateClient(int port, string streamName, TimeSpan reconnectDelay)
    {
        var factory = new StreamClientFactory(
            () => _log.For<StreamClient>(),
            () => new MqttClientConnectionLogger(_log.For<MqttClientConnectionLogger>(),
                new MqttClientConnection(_log.For<MqttClientConnection>())));

        return factory.Create(new StreamClientConfig
        {
            Name = streamName,
            ServerUri = new Uri($"mqtt://127.0.0.1:{port}"),
            ClientId = Guid.NewGuid(),
            User = UserName,
            Password = Password,
            ReconnectDelay = reconnectDelay
        }).Value;
    }

    /// <summary>
    /// Hands each item to <paramref name="onItem"/>, then acknowledges it, one item at a time.
    /// </summary>
    private static IDisposable AcknowledgeEach(IStreamClient client, Action<StreamItem> onItem) =>
        client.StreamItemObservable
            .Select(item => Observable.FromAsync(async () =>
            {
                // Concat subscribes to each FromAsync only after the previous one has finished.
                // Handling and acknowledging therefore never overlap, and items are handled in the
                // order they arrive.
                onItem(item);
                await client.AcknowledgeStreamItemAsync(item);
            }))
            .Concat()
            .Subscribe();

    /// <summary>
    /// Binding port 0 lets the operating system pick a free port; the listener is stopped again so
    /// the broker can bind that port.
    /// </summary>
    private static int FreeLoopbackPort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// Polls every 50 ms until the condition holds or Patience has passed, and returns in both
    /// cases.
    /// </summary>
    private static async Task WaitUntilAsync(Func<bool> condition)
    {
        var until = DateTime.UtcNow + Patience;
        while (!condition() && DateTime.UtcNow < until)
            await Task.Delay(50);
    }

    /// <summary>
    /// A StreamServer wired as NorraVio wires it, with its broker listening on loopback only.
    /// </summary>
    private sealed class TestServer : IAsyncDisposable
    {
        private readonly MqttServerConnection _connection;
        private readonly StreamServer _server;

        private TestServer(MqttServerConnection connection, StreamCollector collector, StreamServer server)
        {
            _connection = connection;
            Collector = collector;
            _server = server;
        }

        public StreamCollector Collector { get; }

        public Dictionary<SessionKey, IServerSession> Sessions => _server.Sessions;

        /// <summary>
        /// The broker binds the IPv4 and IPv6 loopback addresses on the given port and knows a
        /// single user, the same one CreateClient logs in as.
        /// </summary>
        public static async Task<TestServer> StartAsync(int port, ErrorLog log)
        {
            var connection = new MqttServerConnection(log.For<MqttServerConnection>(),
                new MqttServiceSettings
                {
                    Port = port,
                    BoundAddress = IPAddress.Loopback,
                    BoundIPv6Address = IPAddress.IPv6Loopback,
                    Users = { new MqttUser { UserName = UserName, Password = Password } }
                });
            var collector = new StreamCollector(log.For<StreamCollector>(),
                new StreamFactory(() => log.For<global::RenneTra.Server.Stream>()));
            var server = new StreamServer(log.For<StreamServer>(), collector,
                new ServerSessionFactory(() => log.For<ServerSession>(), connection), connection);
            await server.StartAsync(CancellationToken.None);
            return new TestServer(connection, collector, server);
        }

        /// <summary>
        /// The server is stopped first; then the server, the connection and the collector are
        /// disposed, in that order.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            await _server.StopAsync(CancellationToken.None);
            _server.Dispose();
            _connection.Dispose();
            Collector.Dispose();
        }
    }

    /// <summary>
    /// Loggers that keep what the library logs at Error level or above, so a test can show that
    /// nothing went wrong on the way (a failed decode is only logged, for instance).
    /// </summary>
    public sealed class ErrorLog
    {
        public ConcurrentQueue<string> Errors { get; } = new();

        /// <summary>
        /// Every logger made here writes into this one queue, each entry prefixed with the name of
        /// its category type.
        /// </summary>
        public ILogger<T> For<T>() => new Logger<T>(this);

        private sealed class Logger<T>(ErrorLog log) : ILogger<T>
        {
            /// <summary>
            /// Scopes are not tracked, so null is returned.
            /// </summary>
            public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;

            /// <summary>
            /// Nothing below Error is enabled, and Log checks the level again for callers that skip
            /// IsEnabled.
            /// </summary>
            public bool IsEnabled(LogLevel logLevel) => logLevel >= LogLevel.Error;

            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception,
                Func<TState, Exception?, string> formatter)
            {
                if (logLevel >= LogLevel.Error)
                    log.Errors.Enqueue($"{typeof(T).Name}: {formatter(state, exception)} {exception}");
            }
        }
    }
}
