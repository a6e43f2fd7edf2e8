using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Commands;

public static class ListNotificationObjectsExtensions
{
    /// <summary>
    /// Adds an entity update notification, e.g. entity item has been changed
    /// </summary>
    public static void AddEntityUpdate(this IList<NotificationObject> notifications, string entityType, Guid? entityId, string reason)
    {
        // An update without an id is silently skipped rather than sent as a list change.
        if (entityId == null)
            return;

        // No query context and no patch: clients get only the entity type, id and reason.
        notifications.Add(new NotificationObject(entityType, entityId, reason, null, null));
    }

    /// <summary>
    /// Adds a list change notification, e.g. an entity has been deleted
    /// </summary>
    public static void AddListChange(this IList<NotificationObject> notifications, string entityType, string reason)
    {
        // A null id marks a change to the whole list rather than one item.
        notifications.Add(new NotificationObject(entityType, null, reason, null, null));
    }

    /// <summary>
    /// Adds a list change notification, e.g. an entity has been deleted
    /// </summary>
    public static void AddListChange(this IList<NotificationObject?> notifications, string entityType, string reason)
    {
        // Overload for lists that allow null entries; builds the same list-change notification.
        notifications.Add(new NotificationObject(entityType, null, reason, null, null));
    }

    /// <summary>
    /// Adds a patch update notification, e.g. entity item has been changed
    /// </summary>
    public static void AddPatchUpdate(this IList<NotificationObject> notifications, string entityType, Guid entityId, IPatch patch, string reason)
    {
        // Carries the patch so clients can apply the change without reloading the entity.
        notifications.Add(new NotificationObject(entityType, entityId, reason, null, patch));
    }

    /// <summary>
    /// Adds a list change notification with given query context, e.g. an entity has been moved across pages
    /// </summary>
    public static void AddListChangeWithContext(this IList<NotificationObject> notifications, string entityType, string reason, IQueryContext context)
    {
        // The query context lets clients tell which list view is affected.
        notifications.Add(new NotificationObject(entityType, null, reason, context, null));
    }

    public static void AddIfNotNull(this IList<NotificationObject> notifications, NotificationObject? notification)
    {
        if (notification != null)
        {
            // NotificationObject is a value type here, so the nullable is unwrapped before adding.
            notifications.Add(notification.Value);
        }
    }

    public static void AddEntityUpdates(this IList<NotificationObject> notifications, string entityType, IEnumerable<Guid> entityIds, string reason)
    {
        // One notification per id; an empty sequence adds nothing, and duplicate ids give
        // duplicate notifications.
        foreach (var entityId in entityIds)
        {
            notifications.Add(new NotificationObject(entityType, entityId, reason, null, null));
        }
    }
}
