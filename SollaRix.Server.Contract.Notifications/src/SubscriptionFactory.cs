/*
 * Builds NotificationSubscription instances, each with a fresh logger and entity service from the
 * injected factory delegates and the one shared scheduler passed in. Each new subscription
 * registers with the scheduler in its constructor. It then immediately queues a "welcome" list
 * update, which also triggers the scheduler early, so the first full list reaches the subscriber
 * on the next round.
 */
using SollaRix.Server.Utils.Common.CQRS;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Contract.Notifications
{
    public class SubscriptionFactory : ISubscriptionFactory
    {
        private readonly Func<ILogger<NotificationSubscription>> _loggerFactory;
        private readonly Func<IGenericEntityService> _genericEntityServiceFactory;
        private readonly NotificationSharedScheduler _scheduler;

        public SubscriptionFactory(Func<ILogger<NotificationSubscription>> loggerFactory, Func<IGenericEntityService> genericEntityServiceFactory, NotificationSharedScheduler scheduler)
        {
            _loggerFactory = loggerFactory;
            _genericEntityServiceFactory = genericEntityServiceFactory;
            _scheduler = scheduler;
        }

        public async Task<NotificationSubscription> CreateAsync(string entityType, IQuery query)
        {
            var subscription = new NotificationSubscription(entityType, query, _loggerFactory(), _genericEntityServiceFactory(), _scheduler);
            // Send welcome-list
            await subscription.QueueListUpdateAsync("welcome").ConfigureAwait(false);

            return subscription;
        }
    }
}
