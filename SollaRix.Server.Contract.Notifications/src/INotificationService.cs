using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Contract.Notifications;

public interface INotificationService
{
    /// <summary>
    /// Sends a notification to all subscribers against entityId, given that the patch is applied
    /// </summary>
    /// <param name="entityType"></param>
    /// <param name="entityId"></param>
    /// <param name="patch"></param>
    /// <param name="reason"></param>
    /// <returns></returns>
    public ValueTask NotifyOnPatchUpdateAsync(string entityType, Guid entityId, IPatch patch, string reason);

    /// <summary>
    /// Sends a notification to all subscribers against entityId,
    /// Client is answerable to decide what to do from here
    /// </summary>
    /// <param name="entityType"></param>
    /// <param name="entityId"></param>
    /// <param name="reason"></param>
    /// <returns></returns>
    public ValueTask NotifyOnUpdateAsync(string entityType, Guid entityId, string reason);
    
    /// <summary>
    /// Sends a notification to all subscribers since the list has changed somehow
    /// the client will need to refresh its list since it wont be coming back to this point
    /// </summary>
    /// <param name="entityType"></param>
    /// <param name="reason"></param>
    /// <returns></returns>
    ValueTask NotifyOnListChangeAsync(string entityType, string reason, IQueryContext context = null);
    
    /// <summary>
    /// Adds a subscriber so later notifications for its record type reach it.
    /// </summary>
    void RegisterSubscription(NotificationSubscription subscription);
    
    /// <summary>
    /// Stops notifications for this subscriber.
    /// </summary>
    void RemoveSubscription(NotificationSubscription subscription);
    
    /// <summary>
    /// Entries in this list may be null.
    /// </summary>
    ValueTask NotifyAsync(IList<NotificationObject?> notifications);
    /// <summary>
    /// Takes a list whose entries are not null.
    /// </summary>
    ValueTask NotifyNotNullableAsync(IList<NotificationObject> contextNotifications);
}
