/*
 * Connects SignalR-connected servers to the actor system. Pairing data lives in the server
 * repository, and every couple, decouple, connect and disconnect is also told to the controller
 * actor; connect and disconnect additionally go to the script actors. Live connections are tracked
 * in a concurrent map keyed by SignalR network connection id. TellAsync and AskAsync look the
 * caller up in that map before routing a message to the controller, script or maintenance actor
 * picked by ServerMessageTarget. So ConnectAsync must have succeeded for a connection id before
 * Tell or Ask can work.
 */
using System.Collections.Concurrent;
using NorraVio.Core.Actors;
using NorraVio.Core.Message;
using NorraVio.Device;
using NorraVio.Device.Commands;
using NorraVio.Device.Messages;
using NorraVio.Maintenance;
using NorraVio.Scripts;
using NorraVio.Server.Messages;
using NorraVio.Server.Model;
using NorraVio.Server.SignalR;
using Microsoft.Extensions.Logging;

namespace NorraVio.Server;

public class ServerManager : IServerManager
{
    private readonly IServerRepository _serverRepository;
    private readonly ControllerActor _controller;
    private readonly IScriptActorManager _script;
    private readonly MaintenanceActor _maintenance;
    private readonly Func<ILogger<SignalRDeviceObserver>> _loggerFactory;
    /// <summary>
    /// Written by ConnectAsync and set to null, not removed, by DisconnectAsync. A present key with
    /// a null value therefore means the connection was seen and has since gone.
    /// </summary>
    private ConcurrentDictionary<string, ServerConnected> _connectedServers = new();

    public ServerManager(
        IServerRepository serverRepository,
        ControllerActor controller,
        IScriptActorManager script,
        MaintenanceActor maintenance,
        Func<ILogger<SignalRDeviceObserver>> loggerFactory)
    {
        _serverRepository = serverRepository;
        _controller = controller;
        _script = script;
        _maintenance = maintenance;
        _loggerFactory = loggerFactory;
    }

    /// <summary>
    /// Replays every stored server to the controller with a plain Tell, so the controller knows all
    /// coupled servers before any of them connects.
    /// </summary>
    public void Seed()
    {
        foreach (var server in _serverRepository.GetAll())
        {
            _controller.Tell(new ServerCoupled(server.Id, server.Name));
        }
    }

    /// <summary>
    /// The repository stores the coupling before the controller hears of it. The returned Key is
    /// what the client later hands to ConnectAsync.
    /// </summary>
    public async Task<string> CoupleAsync(string name)
    {
        var server = _serverRepository.Couple(name);
        await _controller.TellAsync(new ServerCoupled(server.Id, name)).ConfigureAwait(false);

        return server.Key;
    }

    /// <summary>
    /// Decouples every server in the repository, not only the calling one. Each removal is stored
    /// before the controller is told, and the channel reset is sent once, after the loop.
    /// </summary>
    public async Task DecoupleAllAsync()
    {
        var coupledServers = _serverRepository.GetAll();

        foreach (var server in coupledServers)
        {
            _serverRepository.Decouple(server.Id);
            await _controller.TellAsync(new ServerDecoupled(server.Id)).ConfigureAwait(false);
        }

        await _controller.TellAsync(new ResetAllChannelsCommand()).ConfigureAwait(false);
    }

    public CoupledServer? IsCoupled(string key)
    {
        return _serverRepository.IsCoupled(key);
    }

    public async Task<bool> ConnectAsync(
        string hostName,
        string key,
        string patTesterName,
        AcknowledgingSignalRConnection connection)
    {
        // An unknown key returns false, with no observer created and nothing registered.
        var coupledServer = IsCoupled(key);

        if (coupledServer == null)
        {
            return false;
        }

        // Each connection gets its own observer wrapping the SignalR connection, with a fresh
        // logger taken from the factory.
        var signalRDeviceObserver = new SignalRDeviceObserver(connection, _loggerFactory());
        var connected = new ServerConnected(
            connection.NetworkConnectionId,
            coupledServer.Id,
            hostName,
            patTesterName,
            signalRDeviceObserver);

        // The controller is told first, then the script actors, and the map entry is written only
        // after both awaits. If either throws, the id stays unknown to TellAsync and AskAsync.
        await _controller.TellAsync(connected).ConfigureAwait(false);

        await _script.TellScriptActorsAsync(connected).ConfigureAwait(false);

        _connectedServers[connection.NetworkConnectionId] = connected;

        return true;
    }

    public async Task DisconnectAsync(string networkConnectionId)
    {
        // Ids that never connected are ignored.
        if (!_connectedServers.TryGetValue(networkConnectionId, out var connected))
        {
            return;
        }

        ((SignalRDeviceObserver)connected.DeviceObserver).SetConnectionLost();

        // The controller and the script actors each receive their own ServerDisconnected carrying
        // the connection id and the server id.
        await _controller
            .TellAsync(
                new ServerDisconnected(
                    networkConnectionId,
                    connected.ServerId)

            )
            .ConfigureAwait(false);

        await _script
            .TellScriptActorsAsync(
                new ServerDisconnected(
                    networkConnectionId,
                    connected.ServerId))
            .ConfigureAwait(false);

        // Keeps the key with a null value; TellAsync and AskAsync treat that as not connected and
        // throw.
        _connectedServers[networkConnectionId] = null!;
    }

    public async Task TellAsync(string networkConnectionId, ServerMessageTarget target, object message)
    {
        // Both a missing key and a nulled entry left by DisconnectAsync raise the same exception.
        if (!_connectedServers.TryGetValue(networkConnectionId, out var connect) || connect == null)
        {
            throw new Exception("Not connected!");
        }

        // The server id comes from the connection registry and overwrites whatever the client
        // sent, so the message is attributed to the server bound to this connection.
        if (message is IControllerFromServer controllerFromServerMessage)
        {
            controllerFromServerMessage.ServerId = connect.ServerId;
        }

        await TellActorAsync(target, message).ConfigureAwait(false);
    }

    public async Task<ApiResult<object>> AskAsync(
        string networkConnectionId,
        ServerMessageTarget target,
        string type,
        object message)
    {
        if (!_connectedServers.TryGetValue(networkConnectionId, out var connected)
            || connected == null)
        {
            throw new Exception("Not connected!");
        }

        // A null reply from the actor becomes an exception; any non-null reply is wrapped in
        // ApiResult.Ok. Unlike TellAsync, no ServerId is stamped here.
        var result = await AskActorAsync(target, message).ConfigureAwait(false) ??
                     throw new Exception(
                         "Did not get result from actor " + target + " for " + message.GetType().Name);

        return ApiResult.Ok(result);
    }

    /// <summary>
    /// Maps each target to that actor's ask; an enum value outside the three cases throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    private async Task<object?> AskActorAsync(ServerMessageTarget target, object message)
    {
        return target switch
        {
            ServerMessageTarget.Controller =>
                await _controller.AskAsync(message).ConfigureAwait(false),
            ServerMessageTarget.Script =>
                await _script.AskScriptActorAsync(message).ConfigureAwait(false),
            ServerMessageTarget.Maintenance =>
                await _maintenance.AskAsync(message).ConfigureAwait(false),
            _ => throw new ArgumentOutOfRangeException(nameof(target))
        };
    }

    /// <summary>
    /// For the Script target a tell goes to all script actors through TellScriptActorsAsync,
    /// whereas an ask goes through AskScriptActorAsync.
    /// </summary>
    private async ValueTask TellActorAsync(ServerMessageTarget target, object message)
    {
        switch (target)
        {
            case ServerMessageTarget.Controller:
                await _controller.TellAsync(message).ConfigureAwait(false);
                break;
            case ServerMessageTarget.Script:
                await _script.TellScriptActorsAsync(message).ConfigureAwait(false);
                break;
            case ServerMessageTarget.Maintenance:
                await _maintenance.TellAsync(message).ConfigureAwait(false);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(target));
        }
    }
}
