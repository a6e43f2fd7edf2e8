/*
 * Routes entity change notifications to subscriptions held in a shared SubscriptionManager. Each
 * notification is dispatched by its contents: an updated id with a patch goes to patch delivery,
 * an id alone to update delivery plus connected notification, and no id to list-change delivery
 * filtered by query context. Registration and removal go through the same manager, and removal
 * also disposes the subscription. A batch is handled in order, with each notification awaited
 * before the next starts.
 */
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Utils.Common.CQRS;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;


namespace SollaRix.Server.Notifications;

public class NotificationService : INotificationService
{
    private readonly SubscriptionManager _subscriptions;

    public NotificationService(SubscriptionManager subscriptions)
    {
        _subscriptions = subscriptions;
    }

    public async ValueTask NotifyOnPatchUpdateAsync(string entityType, Guid entityId, IPatch patch, string reason)
    {
        var subs = _subscriptions.FindListSubscriptions(entityType, entityId);

        // For the patch updates, we want to provide a patch update
        // if (entity, entityId) is contained in the query context. 
        foreach (var sub in subs)
        {
            // Subscriptions that are not interested in this patch get nothing for it, and unlike a
            // plain update, no connected notification follows.
            if (sub.IsInterestedIn(patch))
            {
                await sub.QueuePatchAsync(entityId, patch, reason).ConfigureAwait(false);
            }
        }
    }

    public async ValueTask NotifyOnUpdateAsync(string entityType, Guid entityId, string reason)
    {
        var subs = _subscriptions.FindListSubscriptions(entityType, entityId);

        foreach (var sub in subs)
        {
            await sub.QueueUpdateAsync(entityId, reason).ConfigureAwait(false);
        }

        // Connected subscribers are notified only after every matching list subscription has
        // queued its update.
        await _subscriptions.NotifyConnectedAsync(entityType, entityId, reason).ConfigureAwait(false);
    }

    public async ValueTask NotifyOnListChangeAsync(string entityType, string reason, IQueryContext? context = null)
    {
        var subs = _subscriptions.FindListSubscriptions(entityType);

        foreach (var sub in subs)
        {
            // Special case, if the subscription is interested in all entities, 
            // or in a specific set that contains the updated entity, 
            // it will receive a list update

            if (sub.IsInterestedIn(context))
            {
                await sub.QueueListUpdateAsync(reason).ConfigureAwait(false);
            }
        }
    }

    public void RegisterSubscription(NotificationSubscription subscription)
    {
        _subscriptions.RegisterListSubscription(subscription);

    }

    public void RemoveSubscription(NotificationSubscription subscription)
    {
        // The subscription is taken out of the manager before Dispose, so it is removed from
        // lookups before it is torn down.
        _subscriptions.RemoveSubscription(subscription);

        subscription.Dispose();
    }

    public async ValueTask NotifyAsync(IList<NotificationObject?> notifications)
    {
        foreach (var n in notifications)
        {
            await NotifyOneAsync(n).ConfigureAwait(false);
        }
    }

    private async Task NotifyOneAsync(NotificationObject? notification)
    {
        // Null entries in the batch are skipped without error.
        if (notification is null)
            return;

        var n = notification.Value;

        // The patch branch takes priority: a notification with an UpdatedId and a Patch never
        // reaches the plain update path. With UpdatedId set and Patch null, it goes to
        // NotifyOnUpdateAsync. Context is used only when UpdatedId is null.
        if (n.UpdatedId is not null && n.Patch is not null)
            await NotifyOnPatchUpdateAsync(n.EntityType, n.UpdatedId.Value, n.Patch, n.Reason).ConfigureAwait(false);
        else if (n.UpdatedId is not null)
            await NotifyOnUpdateAsync(n.EntityType, n.UpdatedId.Value, n.Reason).ConfigureAwait(false);
        else
            await NotifyOnListChangeAsync(n.EntityType, n.Reason, n.Context).ConfigureAwait(false);
    }

    /// <summary>
    /// This is the same sequential dispatch as NotifyAsync, for lists whose entries cannot be null.
    /// </summary>
    public async ValueTask NotifyNotNullableAsync(IList<NotificationObject> notifications)
    {
        foreach (var n in notifications)
        {
            await NotifyOneAsync(n).ConfigureAwait(false);
        }
    }
}
