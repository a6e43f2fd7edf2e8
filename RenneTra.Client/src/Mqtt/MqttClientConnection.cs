/*
 * Wraps an MQTTnet managed client for one named stream: requests are published to
 * "stream/request/{Name}" and replies are read from "stream/response/{Name}", both at exactly-once
 * QoS. The client's connected and disconnected events become observables, merged into one
 * connection-state stream that only reports changes. StartAsync must run first: it stores the
 * config and topic filter that sending, receiving and logging read. It also subscribes to the
 * state stream, so the response topic is subscribed on each connect and unsubscribed on each
 * disconnect. DisposeAsync stops the client, then drops that subscription.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using System.Buffers;
using MQTTnet;
using MQTTnet.Exceptions;
using MQTTnet.Extensions.ManagedClient;
using MQTTnet.Formatter;
using MQTTnet.Packets;
using MQTTnet.Protocol;

namespace RenneTra.Client.Mqtt;

/// <summary>
/// Manages the Connection with the Mqtt-Broker
/// </summary>
public class MqttClientConnection : IMqttClientConnection
{
    private readonly ILogger<MqttClientConnection> _logger;
    /// <summary>
    /// Holds the connection-state subscription made in StartAsync; it is released in DisposeAsync.
    /// </summary>
    private readonly CompositeDisposable _disposable = new();
    private readonly IManagedMqttClient _client;

    /// <summary>
    /// These defaults stand until StartAsync replaces them, so log calls and the topic check in
    /// CreateResponseObservable have an object to read before start.
    /// </summary>
    private StreamClientConfig _config = new();
    private MqttTopicFilter _filter = new();

    /// <summary>
    /// .ctor
    /// </summary>
    /// <param name="logger"></param>
    public MqttClientConnection(ILogger<MqttClientConnection> logger)
    {
        _logger = logger;

        _client = new MqttClientFactory().CreateManagedMqttClient();

        // The seeded "not connected" item lets DistinctUntilChanged swallow disconnects that come
        // before the first connect, and it collapses repeated disconnects into one. For example,
        // events disconnect, disconnect, connect, disconnect pass the filter as seed false, true,
        // false, and Skip(1) then drops the seed, leaving connected followed by disconnected.
        ConnectedObservable = Observable.Merge(CreateClientConnected(),
                CreateClientDisconnected().StartWith(new MqttConnectionStateChanged {IsConnected = false}))
            .DistinctUntilChanged(i => i.IsConnected)
            .Skip(1); //skip the first "not connected" message 

        // Unlike the two state observables, this one is not shared, so each subscriber attaches
        // its own message handler.
        ResponseObservable = CreateResponseObservable();
    }

    /// <summary>
    /// Has the <see cref="StartAsync"/> Method been called
    /// </summary>
    public bool IsStarted { get; private set; }

    /// <summary>
    /// Starts the Communication
    /// </summary>
    /// <param name="config"></param>
    /// <exception cref="InvalidOperationException"></exception>
    public async Task StartAsync(StreamClientConfig config)
    {
        // Only one start is allowed per instance; a second call throws before any state changes.
        if (IsStarted)
            throw new InvalidOperationException("Already started");

        IsStarted = true;

        _config = config;
        _filter = new MqttTopicFilterBuilder()
            .WithTopic($"{"stream/response/"}{config.Name}")
            .WithExactlyOnceQoS()
            .Build();

        // FromAsync with Concat starts each subscribe or unsubscribe call only after the previous
        // one has finished, in the order the state changes arrived. This is wired before the
        // client starts, so the first connect is not missed. Because the session is clean, the
        // broker keeps no subscriptions between connections, so every connect must subscribe
        // again.
        _disposable.Add(ConnectedObservable.Select(i => Observable.FromAsync(async () =>
                {
                    _logger.LogInformation(
                        "{Uri} -> Connection-State Changed to connected: {Connected}. Un/Subscribing to {Topic}",
                        _config.ServerUri, i, _filter.Topic);

                    if (i.IsConnected)
                        await _client.SubscribeAsync(_filter).ConfigureAwait(false);
                    else
                        await _client.UnsubscribeAsync(_filter.Topic).ConfigureAwait(false);
                })
            ).Concat()
            .Subscribe());

        _logger.LogTrace("{Uri} -> Connecting using Username {UserName}", _config.ServerUri, _config.User);

        // For example, ClientId "app" and Name "orders" give the client id "app-orders".
        var clientId = $"{_config.ClientId}-{_config.Name}";

        var options = new MqttClientOptionsBuilder()
            .WithProtocolVersion(MqttProtocolVersion.V500)
            .WithTimeout(TimeSpan.FromSeconds(10))
            .WithClientId(clientId)
            .WithCredentials(_config.User, _config.Password)
            .WithTcpServer(_config.ServerUri.Host, _config.ServerUri.Port)
            .WithCleanSession(true);

        // While offline, at most 100 messages are queued; any beyond that are dropped, not the
        // oldest ones. After a failed connection attempt the client waits ReconnectDelay (20 s
        // unless configured) before the next one.
        var managedClientOptions = new ManagedMqttClientOptionsBuilder()
            .WithAutoReconnectDelay(_config.ReconnectDelay)
            .WithClientOptions(options)
            .WithMaxPendingMessages(100)
            .WithPendingMessagesOverflowStrategy(MqttPendingMessagesOverflowStrategy.DropNewMessage)
            .Build();

        // Connecting and reconnecting then run in the background, and their results arrive through
        // ConnectedObservable.
        await _client.StartAsync(managedClientOptions).ConfigureAwait(false);

        _logger.LogTrace("{Uri}-> Started Connection", _config.ServerUri);
    }

    /// <inheritdoc />
    public IObservable<MqttConnectionStateChanged> ConnectedObservable { get; }

    /// <inheritdoc />
    public IObservable<byte[]> ResponseObservable { get; }

    /// <summary>
    /// Sends a message to the Mqtt-Broker
    /// </summary>
    /// <param name="request"></param>
    public async Task SendRequestAsync(byte[] request)
    {
        // While the client is disconnected or not started, the request is dropped with only an
        // error log instead of entering the pending queue, and the caller still gets a completed
        // task.
        if (!_client.IsConnected || !_client.IsStarted)
        {
            _logger.LogError("{Uri}-> Client not Started or not connected", _config.ServerUri);
            return;
        }

        // The topic uses the Name given to StartAsync and mirrors the response topic; the payload
        // goes out unchanged and is labelled as MessagePack.
        var message = new MqttApplicationMessageBuilder()
            .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.ExactlyOnce)
            .WithTopic($"{"stream/request/"}{_config.Name}")
            .WithContentType("application/msgpack")
            .WithPayloadFormatIndicator(MqttPayloadFormatIndicator.Unspecified)
            .WithPayload(request)
            .Build();


        _logger.LogDebug("{Uri}-> Sending Message. Topic: {Topic}. Length: {Length}", _config.ServerUri,
            message.Topic, request.Length);

        // The await covers handing the message to the managed client's queue, not its delivery to
        // the broker.
        await Task.Run(async () => await _client.EnqueueAsync(message).ConfigureAwait(false))
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Creates an Observable that emits an item when the connection to the mqtt-broker has established
    /// </summary>
    /// <returns></returns>
    private IObservable<MqttConnectionStateChanged> CreateClientConnected()
    {
        return Observable.Create<MqttClientConnectedEventArgs>(
                    observer =>
                    {
                        Func<MqttClientConnectedEventArgs, Task> handler = i =>
                        {
                            observer.OnNext(i);
                            return Task.CompletedTask;
                        };
                        _client.ConnectedAsync += handler;
                        // Disposing the subscription removes the handler; Publish().RefCount()
                        // shares one handler among all observers.
                        return Disposable.Create(_client, item => item.ConnectedAsync -= handler);
                    })
                .Do(item =>
                {
                    _logger.LogDebug("{Uri}-> Client connected. Result:{@Result}", _config.ServerUri,
                        item.ConnectResult);
                })
                .Select(item => new MqttConnectionStateChanged
                {
                    Message = item.ConnectResult.ResultCode.ToString(),
                    IsConnected = true,
                    TimeStamp = DateTime.Now
                }
            )
            .Publish()
            .RefCount();
    }

    /// <summary>
    /// Creates an Observable that emits an item when the connection to the mqtt-broker has been lost
    /// </summary>
    /// <returns></returns>
    private IObservable<MqttConnectionStateChanged> CreateClientDisconnected()
    {
        return Observable.Create<MqttClientDisconnectedEventArgs>(
                    observer =>
                    {
                        Func<MqttClientDisconnectedEventArgs, Task> handler = i =>
                        {
                            observer.OnNext(i);
                            return Task.CompletedTask;
                        };
                        _client.DisconnectedAsync += handler;
                        return Disposable.Create(_client, item => item.DisconnectedAsync -= handler);
                    }
                )
                .Do(item =>
                    _logger.LogDebug(item.Exception, "{Uri}-> Client disconnected. Result:{@Result}, Reason:{Reason} " +
                                                     "(also happens on a periodic reconnect)", _config.ServerUri,
                        item.ConnectResult, item.Reason)
                )
                .Select(item =>
                {
                    // The text depends on the exception: a communication error caused by a socket
                    // error gives the socket error name, another communication error or any other
                    // exception gives its message, and no exception gives an empty string.
                    var message = item.Exception switch
                    {
                        MqttCommunicationException {InnerException: System.Net.Sockets.SocketException exception} =>
                            exception.SocketErrorCode.ToString(),
                        MqttCommunicationException exception => exception.Message,
                        _ => item.Exception?.Message ?? string.Empty
                    };

                    //"{Reason} {Exception}"
                    message = $"{item.Reason} {message}".Trim();

                    // The reason is put in front, and Trim drops the trailing space when there is
                    // no exception text. For example, a refused TCP connection yields the reason
                    // followed by "ConnectionRefused", while a disconnect without an exception
                    // yields just the reason.
                    return new MqttConnectionStateChanged
                    {
                        Message = message,
                        IsConnected = false,
                        TimeStamp = DateTime.Now
                    };
                }
            )
            .Publish()
            .RefCount();
    }

    private IObservable<byte[]> CreateResponseObservable()
    {
        // Yields one byte array per received message whose topic equals the response topic;
        // messages on any other topic are dropped.
        return Observable.Create<MqttApplicationMessageReceivedEventArgs>(
                    observer =>
                    {
                        Func<MqttApplicationMessageReceivedEventArgs, Task> handler = args =>
                        {
                            try
                            {
                                args.AutoAcknowledge = true;
                                // Observers run synchronously inside this handler, so an exception
                                // they throw lands in the catch below, is logged, and is not
                                // passed back to the client.
                                observer.OnNext(args);
                            }
                            catch (Exception e)
                            {
                                _logger.LogError(e, "{Uri}-> Error processing Message. Topic:{Topic}",
                                    _config.ServerUri, args.ApplicationMessage?.Topic);
                            }

                            return Task.CompletedTask;
                        };
                        _client.ApplicationMessageReceivedAsync += handler;
                        return Disposable.Create(_client, item => item.ApplicationMessageReceivedAsync -= handler);
                    }
                )
                .Where(item => item.ApplicationMessage.Topic == _filter.Topic)
                // The payload is copied out, since the receive buffer is reused after the handler.
                .Select(item => item.ApplicationMessage.Payload.ToArray());
    }

    public async ValueTask DisposeAsync()
    {
        // The client is stopped before it is disposed, and the state subscription from StartAsync
        // is released last.
        await _client.StopAsync().ConfigureAwait(false);
        _client.Dispose();
        _disposable.Dispose();
    }
}
