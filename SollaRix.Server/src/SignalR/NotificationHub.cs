/*
 * SignalR hub that lets each connection join or leave named groups and, on connect, pushes it a
 * snapshot of device connectivity. NotificationClient depends on this group membership: its
 * broadcasts reach only the "clients" group, so a connection sees them only after registering
 * under that name. The snapshot is serialized with the same service used for broadcasts, so
 * clients receive one message format.
 */
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.Device;
using Microsoft.AspNetCore.SignalR;

namespace SollaRix.Server.SignalR;

public class NotificationHub : Hub<INotificationHub>
{
    private readonly ILogger _logger;
    private readonly ISignalRSerializationService _serializationService;
    private readonly IControllerCollection _controllerCollection;

    public NotificationHub(ILogger<NotificationHub> logger, 
        ISignalRSerializationService serializationService,
        IControllerCollection controllerCollection)
    {
        _logger = logger;
        _serializationService = serializationService;
        _controllerCollection = controllerCollection;
    }

    /// <summary>
    /// Any group name is accepted as given; membership is tied to the connection id, so a new
    /// connection has to register again.
    /// </summary>
    public async Task RegisterClientNotificationAsync(string groupName)
    {
        await Groups.AddToGroupAsync(Context.ConnectionId, groupName).ConfigureAwait(false);
        _logger.LogInformation("SignalR: Client {ClientId} registered for Group {GroupName}", Context.ConnectionId, groupName);
    }

    public async Task UnregisterClientNotificationAsync(string groupName)
    {
        await Groups.RemoveFromGroupAsync(Context.ConnectionId, groupName).ConfigureAwait(false);
        _logger.LogInformation("SignalR: Client {ClientId} unregistered for Group {GroupName}", Context.ConnectionId, groupName);
    }

    /// <summary>
    /// This method will be called upon hub connection and will notify the new client
    /// with the current state of the system
    /// including the disconnected / connected devices
    /// </summary>
    /// <returns></returns>
    public override async Task OnConnectedAsync()
    {
        _logger.LogDebug("SignalR: Client Connected {ClientId}", Context.ConnectionId);

        // Both values are read from the controller collection's device state at the moment of
        // connection.
        var systemDevicesStateMessage = new SystemDevicesStateMessage
        {
            AllDevicesConnected = _controllerCollection.DevicesState.AllDevicesConnected,
            DisconnectedDevices = _controllerCollection.DevicesState.DisconnectedDevices
        };

        await Clients.Caller.NotifyAsync(_serializationService.Serialize(systemDevicesStateMessage)).ConfigureAwait(false);
        // The caller is notified before base.OnConnectedAsync runs, and the snapshot targets
        // Clients.Caller only, so no other connection receives it.
        await base.OnConnectedAsync().ConfigureAwait(false);
    }

    public override Task OnDisconnectedAsync(Exception? ex)
    {
        _logger.LogDebug("SignalR: Client Disconnected {ClientId}", Context.ConnectionId);
        return base.OnDisconnectedAsync(ex);
    }
}
