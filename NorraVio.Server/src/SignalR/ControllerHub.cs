/*
 * SignalR hub that server clients call to couple, connect, send tell or ask messages and subscribe
 * to data streams. Hub instances are short-lived, so per-connection state lives in a static
 * dictionary keyed by SignalR connection id; Connect fills it and OnDisconnectedAsync clears it.
 * Tell and Ask carry a type name plus JSON: the hub resolves the type, deserializes, stamps the
 * caller's connection id and forwards to IServerManager, which routes to the actors. The expected
 * sequence is Couple to get a key, Connect with it, then Tell, Ask or SubscribeToStream, while the
 * KeepAliveCheck stream aborts clients whose acknowledgements stop.
 */
using System.Collections.Concurrent;
using System.Text.Json;
using System.Threading.Channels;
using NorraVio.Core.Actors;
using NorraVio.Core.Extensions;
using NorraVio.Core.Message;
using NorraVio.Core.Observers;
using NorraVio.Core.Serialization;
using NorraVio.Hardware.Extensions;
using NorraVio.Scripts.Commands;
using NorraVio.Scripts.Subscriptions;
using static NorraVio.Scripts.ScriptActor;
using TypeFinder = NorraVio.Core.Actors.TypeFinder;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;

namespace NorraVio.Server.SignalR;

public class ControllerHub : Hub, IControllerHubServerContract
{
    /// <summary>
    /// Static so that it is shared by every hub instance and by KillAllConnections.
    /// </summary>
    private static readonly ConcurrentDictionary<string, AcknowledgingSignalRConnection> Connections = new();
    private readonly Func<IHubContext<ControllerHub>> _contextFactory;
    private readonly IServerManager _serverManager;
    private readonly ILogger<ControllerHub> _logger;

    public ControllerHub(
        ILogger<ControllerHub> logger,
        IServerManager serverManager,
        Func<IHubContext<ControllerHub>> contextFactory)
    {
        // Every entry logged by this hub carries Scope=SignalR.
        _logger = new ScopedLogger<ControllerHub>(logger, new Dictionary<string, object> { { "Scope", "SignalR" } });
        _serverManager = serverManager;
        _contextFactory = contextFactory;
    }

    /// <summary>
    /// Streaming method. The reader is returned at once while the check loop runs in the background
    /// until the client closes the stream, which cancels the token.
    /// </summary>
    public ChannelReader<int> KeepAliveCheck(CancellationToken cancellationToken)
    {
        var channel = System.Threading.Channels.Channel.CreateUnbounded<int>();

        WriteItemsAsync(channel.Writer, cancellationToken)
            .DoNotWait(_logger, "Manual Keep Alive Check");

        return channel.Reader;
    }

    private async Task WriteItemsAsync(ChannelWriter<int> writer, CancellationToken cancellationToken)
    {
        _logger.LogDebug("Starting keep alive check");
        Exception? localException = null;
        try
        {
            // With a 5-second tick and a 30-second limit, a connection whose last Ack was 31
            // seconds ago is aborted at the next tick. One acknowledged 30 seconds ago is not,
            // since the test is strictly greater.
            var delay = TimeSpan.FromSeconds(5);

            while (!cancellationToken.IsCancellationRequested)
            {
                // On cancellation Task.Delay throws, which is caught and passed to
                // writer.Complete, so even a normal stop ends the channel with that exception.
                await Task.Delay(delay, cancellationToken).ConfigureAwait(false);
                if (Connections.TryGetValue(Context.ConnectionId, out var connection))
                {
                    if ((DateTimeOffset.Now - connection.LastResponseOn).TotalSeconds > 30)
                    {
                        _logger.LogError(
                            "No response from Connection {ConnectionId} for some time. Aborting the connection",
                            Context.ConnectionId);
                        Context.Abort();
                    }
                }
                else
                {
                    _logger.LogError(
                        "Connection not found for {ConnectionId}. Aborting the connection",
                        Context.ConnectionId);
                }
            }
        }
        catch (Exception exc)
        {
            localException = exc;
        }
        finally
        {
            // In finally so the client's stream always ends, whether the loop stopped or failed.
            writer.Complete(localException);
        }

        _logger.LogWarning(localException, "Stopped keep alive check");
    }

    public async Task<ApiResult<DevicePairing>> Couple(string name)
    {
        try
        {
            // The key returned by CoupleAsync is sent back wrapped in a DevicePairing.
            return ApiResult.Ok(new DevicePairing(await _serverManager.CoupleAsync(name).ConfigureAwait(false)));
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in Pair method");
            return ApiResult.Fail<DevicePairing>(ex, "Failed pairing");
        }
    }

    public async Task<ApiResult> Decouple(string networkConnectionId)
    {
        try
        {
            // Decouples every coupled server and then resets all channels.
            await _serverManager.DecoupleAllAsync().ConfigureAwait(false);

            return ApiResult.Ok();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in decouple method");
            return ApiResult.Fail(ex, "Failed decoupling");
        }
    }

    public async Task<ApiResult> Connect(string hostName, string key, string patTesterName)
    {
        try
        {
            _logger.LogInformation(
                "Client {ConnectionId} with hostname {Alias} connects to {PatTester}",
                Context.ConnectionId,
                hostName,
                patTesterName);

            // Holds the hub context from the factory and this caller's context. It is added to
            // Connections only after the server manager has accepted the key.
            var connection = new AcknowledgingSignalRConnection(_contextFactory(), Context.ConnectionId, Context);

            if (!await _serverManager.ConnectAsync(hostName, key, patTesterName, connection).ConfigureAwait(false))
            {
                return ApiResult.Fail("Key invalid. Please couple the server");
            }

            Connections[Context.ConnectionId] = connection;

            return ApiResult.Ok();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in Connect method");
            return ApiResult.Fail(ex, "Failed to connect");
        }
    }

    /// <summary>
    /// Refreshing LastResponseOn is what keeps the keep-alive check from aborting this client; acks
    /// from unknown connections are ignored.
    /// </summary>
    public async Task Ack(long messageCount)
    {
        if (Connections.TryGetValue(Context.ConnectionId, out var connection))
        {
            connection.LastResponseOn = DateTimeOffset.Now;
            await connection.AcknowledgeAsync(messageCount).ConfigureAwait(false);
        }
    }

    public async Task<ApiResult> Tell(ServerMessageTarget target, string type, JsonElement json)
    {
        try
        {
            // An unresolved type name yields a failure result rather than an exception.
            var msgType = TypeFinder.QueryTypeFinder.GetQueryTypeByName(type);
            if (msgType == null)
            {
                return ApiResult.Fail("Unknown type " + type + " on tell");
            }

            // A null deserialization result becomes an exception quoting at most the first 40
            // characters of the JSON.
            var msg = JsonSerializer.Deserialize(json, msgType, DefaultJsonSettings.JsonOptions) ??
                      throw new Exception(
                          $"Could not deserialize to type {type} from '{json.ToString().SubstringToMax(40)}...'");

            // Request messages are stamped with the caller's connection id before being forwarded.
            if (msg is IControllerRequest request)
            {
                request.NetworkConnectionId = Context.ConnectionId;
            }

            await _serverManager.TellAsync(Context.ConnectionId, target, msg).ConfigureAwait(false);
            return ApiResult.Ok();
        }
        catch (Exception exc)
        {
            _logger.LogError(exc, "Failed handling {Type}. On telling to {ServerManagerName}", type, nameof(IServerManager));
            return ApiResult.Fail(exc, "Failed handling " + type);
        }
    }

    public async Task<ApiResult<object>> Ask(ServerMessageTarget target, string type, JsonElement json)
    {
        try
        {
            var msgType = TypeFinder.QueryTypeFinder.GetQueryTypeByName(type);
            if (msgType == null)
            {
                return ApiResult.Fail<object>("Unknown type " + type + " on ask");
            }

            var msg = JsonSerializer.Deserialize(json, msgType, DefaultJsonSettings.JsonOptions) ??
                      throw new Exception(
                          $"Could not deserialize to type {type} from '{json.ToString().SubstringToMax(40)}...'");

            // The server manager's result is returned as is. A caller that is not connected makes
            // it throw, which the catch below turns into a failure result.
            return await _serverManager.AskAsync(Context.ConnectionId, target, type, msg).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed handling {Type}. On telling to {ServerManagerName}", type, nameof(IServerManager));

            return ApiResult.Fail<object>(ex, "Failed handling " + type);
        }
    }

    public override async Task OnDisconnectedAsync(Exception? exception)
    {
        try
        {
            if (exception != null)
            {
                _logger.LogError(
                    exception,
                    "Client {ConnectionId} has disconnected",
                    Context.ConnectionId);
            }
            else
            {
                _logger.LogInformation(
                    "Client {ConnectionId} has disconnected",
                    Context.ConnectionId);
            }

            // Marked disconnected first, so sends already queued through the connection are
            // dropped while the actors are told.
            if (Connections.TryGetValue(Context.ConnectionId, out var connection))
            {
                connection.OnDisconnected();
            }

            await _serverManager.DisconnectAsync(Context.ConnectionId).ConfigureAwait(false);

            // Removed only after the server manager has handled the disconnect. Dispose then
            // aborts the caller context.
            if (Connections.ContainsKey(Context.ConnectionId))
            {
                Connections.Remove(Context.ConnectionId, out var connectionToDispose);
                connectionToDispose?.Dispose();
            }


            await base.OnDisconnectedAsync(exception).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error handling disconnection from hub");
        }
    }

    /// <summary>
    /// Stamps the caller's connection id on the request and sends Subscribe to the script actors.
    /// If the caller is not connected, TellAsync throws and that exception reaches the client.
    /// </summary>
    public async Task<ChannelReader<StreamDataResultItem>> SubscribeToStream(StartStreamData request,
        CancellationToken cancellationToken)
    {
        request.NetworkConnectionId = Context.ConnectionId;
        var subscription = new StreamDataSubscription(request);
        var networkConnectionId = Context.ConnectionId;

        await _serverManager.TellAsync(networkConnectionId, ServerMessageTarget.Script, new Subscribe(subscription))
            .ConfigureAwait(false);

        // When the client closes the stream, the subscription is flagged canceled and Unsubscribe
        // is sent without waiting; failures are only logged.
        cancellationToken.Register(() =>
        {
            subscription.Canceled = true;
            _serverManager.TellAsync(networkConnectionId, ServerMessageTarget.Script, new Unsubscribe(subscription))
                .DoNotWait(_logger, "subscribe stream data");
        });

        return subscription.ChannelReader;
    }

    /// <summary>
    /// Disposes every tracked connection, aborting each one; entries stay in the dictionary.
    /// </summary>
    public static void KillAllConnections()
    {
        foreach (var client in Connections.Values)
        {
            client.Dispose();
        }
    }
}
