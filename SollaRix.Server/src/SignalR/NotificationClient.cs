/*
 * Sends notifications to every connection in the hub's "clients" group. Each message is serialized
 * through the shared serialization service and pushed through the strongly typed hub proxy.
 * Failures in serializing or sending are logged and swallowed, so NotifyAsync does not pass them
 * to its callers.
 */
using SollaRix.Server.Contract.Notification.SignalR;
using Microsoft.AspNetCore.SignalR;

namespace SollaRix.Server.SignalR;

public class NotificationClient : INotification
{
    private const string GroupName = "clients";

    private readonly ILogger _logger;
    private readonly ISignalRSerializationService _serializationService;
    private readonly INotificationHub _notificationHub;

    public NotificationClient(ILogger<NotificationClient> logger, 
        ISignalRSerializationService serializationService, 
        IHubContext<NotificationHub, INotificationHub> notificationHub)
    {
        _logger = logger;
        _serializationService = serializationService;
        // The group proxy is resolved once; only connections that called
        // RegisterClientNotificationAsync with "clients" receive these broadcasts.
        _notificationHub = notificationHub.Clients.Group(GroupName);
    }

    public async Task NotifyAsync(IConcurrentSignalRMessage message)
    {
        try
        {
            var signalRMessage = _serializationService.Serialize(message);
            await _notificationHub.NotifyAsync(signalRMessage).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "SignalR: Unhandled Exception while processing, {@Message}", message);
        }
    }

    // Just required for SignalRQueue Decorator (not existent here) 
    public Task StartSignalRMessageQueueAsync()
    {
        return Task.CompletedTask;
    }
}
