/*
 * Declares asynchronous creation of a NotificationSubscription for an entity type and query.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Contract.Notifications;

public interface ISubscriptionFactory
{
    Task<NotificationSubscription> CreateAsync(string entityType, IQuery query);
}
