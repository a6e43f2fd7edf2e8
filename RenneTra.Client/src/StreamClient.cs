/*
 * Wraps an MQTT connection as a stream consumer. Response payloads are decoded with MessagePack
 * into one shared sequence, from which stream items, per-second state summaries and error logging
 * are derived. Connection notifications are republished, and each one triggers a
 * StartStreamRequest. The last buffer state is shared between the connection handler, which resets
 * it on disconnect, and the state summary, which falls back to it in empty seconds.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using RenneTra.Client.Mqtt;
using RenneTra.Shared;
using RenneTra.Shared.Data;
using RenneTra.Shared.Data.Request;
using RenneTra.Shared.Data.Response;
using MessagePack;
using Microsoft.Extensions.Logging;

namespace RenneTra.Client;

public class StreamClient : IStreamClient
{
    private readonly StreamClientConfig _config;
    private readonly IMqttClientConnection _connection;
    private readonly ILogger<StreamClient> _logger;
    private readonly CompositeDisposable _disposable = new CompositeDisposable();
    private readonly EventLoopScheduler _scheduler = new EventLoopScheduler();
    /// <summary>
    /// Last buffer state reported by the server; used for seconds without stream responses and
    /// reset to UnderLoad whenever the connection drops.
    /// </summary>
    private BufferState _lastBufferState = BufferState.UnderLoad;

    public StreamClient(ILogger<StreamClient> logger, StreamClientConfig config, IMqttClientConnection connection)
    {
        bool isConnected;
        _logger = logger;
        _config = config;
        _connection = connection;
        // Publish().RefCount() shares one subscription to the connection's notifications among all
        // subscribers; the internal subscription below keeps it active for the client's lifetime.
        ConnectionStateObservable = _connection.ConnectedObservable
            .Do(item => { isConnected = item.IsConnected; })
            .Select(item => new ConnectionStateChanged
            {
                IsConnected = item.IsConnected,
                TimeStamp = item.TimeStamp,
                Message = item.Message
            })
            .Publish()
            .RefCount();

        _disposable.Add(ConnectionStateObservable
            .Subscribe(item =>
            {
                isConnected = item.IsConnected;
                if (!isConnected) _lastBufferState = BufferState.UnderLoad;
            }));

        // Publish without RefCount: responses are not observed until Connect is called below, and
        // each payload is decoded once however many sequences subscribe.
        var response = _connection.ResponseObservable
            .Select(item =>
            {
                try
                {
                    return MessagePackSerializer.Deserialize<IRenneTraResponse>(item);
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Error deserializing Message");
                    // An undecodable message is logged and skipped, so the shared response
                    // sequence keeps delivering items, errors and state for this client.
                    return null;
                }
            })
            .Where(item => item != null)
            .Publish();
        // Hot sequence: a subscriber sees only items that arrive after it subscribes.
        StreamItemObservable = response
            .OfType<StreamResponse>()
            .Select(item => item.StreamItem)
            .Publish()
            .RefCount();

        _disposable.Add(response.OfType<ErrorResponse>().Subscribe(i =>
        {
            _logger.LogError("Received Error Response");
        }));
        // Not shared, so each subscriber runs its own one-second buffer. Example: three stream
        // responses in a second, the last with ItemsInQueue 5 and Rate 10, give ItemsInQueue 5,
        // created rate 10 and transferred rate 3; an empty second gives the last buffer state with
        // zeros.
        StreamStateObservable = response
            .ObserveOn(_scheduler)
            .OfType<StreamResponse>()
            .Do(item => _lastBufferState = item.State.BufferState)
            .Buffer(TimeSpan.FromSeconds(1))
            .Select(item => new
            {
                State = item.LastOrDefault()?.State,
                Count = item.Count
            })
            .Select(item =>
            {
                return new ClientStreamState
                {
                    BufferState = item.State?.BufferState ?? _lastBufferState,
                    ItemsInQueue = item.State?.ItemsInQueue ?? 0,
                    RateOfItemsCreatedByControllerPerSecond = item.State?.Rate ?? 0,
                    RateOfItemsTransferredToServerPerSecond = item.Count
                };
            })
            .DistinctUntilChanged();
        // Connecting only after the error logger and derived sequences are wired means no decoded
        // response is missed by them.
        _disposable.Add(response.Connect());
        // A StartStreamRequest is sent for every connection notification, whatever its IsConnected
        // value; Concat waits for one send to finish before starting the next, and failures are
        // logged instead of ending the subscription.
        _disposable.Add(_connection.ConnectedObservable.Select(i => Observable.FromAsync(async () =>
        {
            try
            {
                var request = MessagePackSerializer.Serialize<IRenneTraRequest>(new StartStreamRequest(config.Name));
                _logger.LogTrace("Sending StartStreamRequest. Length:{Length}", request.Length);
                await _connection.SendRequestAsync(request).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logger.LogError(e,
                    "Error sending StartStreamRequest. StreamName:{StreamName}", config.Name);
            }
        })).Concat()
        .Subscribe());
    }

    public IObservable<StreamItem> StreamItemObservable { get; }
    public IObservable<ClientStreamState> StreamStateObservable { get; }
    public IObservable<ConnectionStateChanged> ConnectionStateObservable { get; }

    public Task StartAsync(CancellationToken token) => _connection.StartAsync(_config);

    /// <summary>
    /// Exceptions thrown while serializing or starting the send are logged and yield a completed
    /// task; a send that fails later faults the returned task instead.
    /// </summary>
    public Task AcknowledgeStreamItemAsync(StreamItem item)
    {
        try
        {
            var response = MessagePackSerializer.Serialize<IRenneTraRequest>(
                new AcknowledgeRequest(_config.Name, item.StreamItemId));
            _logger.LogTrace("Sending AcknowledgeRequest. StreamId :{StreamId}, Length:{Length}", item.StreamItemId,
                response.Length);
            return _connection.SendRequestAsync(response);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Unhandled Exception in Acknowledge Request");
            return Task.CompletedTask;
        }
    }

    public async ValueTask DisposeAsync()
    {
        await _connection.DisposeAsync().ConfigureAwait(false);
        _disposable.Dispose();
        // Queued behind pending state notifications, so they are still delivered.
        _scheduler.Schedule(() => _scheduler.Dispose());
    }
}
