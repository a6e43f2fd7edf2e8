/*
 * Collects entity notifications for one subscriber's query and turns them into EntityListEvent
 * messages on an outgoing channel. Callers queue updates, patches, connected-entity updates and
 * list updates into an inbound channel. The shared scheduler calls ProcessAsync, which drains that
 * queue into per-entity maps and then flushes full updates, patches and any list reload, in that
 * order. _lastPublished records which entity ids the subscriber has been sent, with their
 * connected ids by type, and it gates every update and patch. Each outgoing message gets a rising
 * index, and disposal unregisters from the scheduler and completes both channels.
 */
using SollaRix.Server.Utils.Common.CQRS;
using Microsoft.Extensions.Logging;
using System.Threading.Channels;
using SollaRix.Server.Contract.Notifications.Events;
using SollaRix.Server.Utils.Common.Extensions;

namespace SollaRix.Server.Contract.Notifications
{
    public class NotificationSubscription : IDisposable, IScheduledProcessor
    {
        public string EntityType { get; }

        public ChannelReader<EntityListEvent> ChannelReader => _channel.Reader;

        /// <summary>
        /// Inbound request queue: any caller may write, and only the scheduler round reads it.
        /// </summary>
        private readonly Channel<NotificationQueueItem> _notificationRequests = Channel.CreateUnbounded<NotificationQueueItem>(
            new UnboundedChannelOptions
            {
                SingleWriter = false,
                SingleReader = true,
            });
        /// <summary>
        /// Entity ids already sent to the subscriber, each mapped to its connected entity ids
        /// grouped by entity type; the value may be null. SendToSubscriberAsync maintains it from
        /// the Added, Removed, Updated and Set parts of each event.
        /// </summary>
        private readonly IDictionary<Guid, IDictionary<string, ISet<Guid>>?> _lastPublished = new Dictionary<Guid, IDictionary<string, ISet<Guid>>?>();
        private readonly Channel<EntityListEvent> _channel = Channel.CreateUnbounded<EntityListEvent>(
            new UnboundedChannelOptions
            {
                SingleWriter = false,
                SingleReader = true,
            });
        /// <summary>
        /// Pending patches per entity id, kept in arrival order and sent one by one; a later full
        /// update for the same id discards them.
        /// </summary>
        private readonly Dictionary<Guid, List<NotificationQueueItem>> _patches = new();
        /// <summary>
        /// Pending full updates, one per entity id; a later update for the same id replaces the
        /// earlier item.
        /// </summary>
        private readonly Dictionary<Guid, NotificationQueueItem> _updates = new();
        private readonly IQuery _query;
        private long _messageIndex;
        private readonly ILogger<NotificationSubscription> _logger;
        private readonly IGenericEntityService _genericEntityService;
        private readonly NotificationSharedScheduler _scheduler;
        /// <summary>
        /// Set when a list update is drained, and cleared once the list has been reloaded and sent.
        /// </summary>
        private NotificationQueueItem? _listUpdate;

        public NotificationSubscription(string entityType, IQuery query, ILogger<NotificationSubscription> logger, IGenericEntityService genericEntityService, NotificationSharedScheduler scheduler)
        {
            EntityType = entityType;
            _logger = logger;
            _genericEntityService = genericEntityService;
            _scheduler = scheduler;

            _query = query;
            // Registration comes last, so the scheduler can call ProcessAsync only on a fully
            // built subscription.
            _scheduler.Register(this);
        }

        public async Task<bool> ProcessAsync()
        {
            try
            {
                // Peeking avoids a flush when nothing is queued, and false lets the base scheduler
                // pause.
                if (!_notificationRequests.Reader.TryPeek(out _))
                {
                    return false;
                }
                await ProcessOperationAsync().ConfigureAwait(false);
                // True when requests arrived during processing or were left behind by a list
                // update that stopped the drain.
                return _notificationRequests.Reader.TryPeek(out _);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Failed handling notifications for {EntityType}", EntityType);
                return false;
            }
        }

        private async Task ProcessOperationAsync()
        {
            NotificationQueueItem? item;
            // Drains until the queue is empty or a list update is read. Items queued after a list
            // update wait for the next round, so everything before it is flushed first and the
            // list reload comes last.
            while (_notificationRequests.Reader.TryRead(out item))
            {
                if (!ProcessNextOperation(item))
                {
                    break;
                }
            }
            await FlushAndSendAllAsync().ConfigureAwait(false);
        }

        private bool ProcessNextOperation(NotificationQueueItem? item)
        {
            // A connected update carries the connected entity's type, while an Update with no
            // EntityType refers directly to one of this subscription's entities.
            if (item != null && item.OperationType == UpdateOperationType.Update && item.EntityType != null)
            {
                // A connected update without an id is logged and skipped; returning true keeps the
                // drain going.
                if (!item.EntityId.HasValue)
                {
                    _logger.LogError("Received connected update without entity id for {ConnectedEntityType} because {Reason} on {EntityType}", item.EntityType, item.Reason, EntityType);
                    return true;
                }
                ProcessUpdateOnUpdateOfConnected(item.EntityId.Value, item.EntityType!, item.Reason!);
            }
            else if (item.OperationType == UpdateOperationType.Update)
            {
                ProcessUpdateOperation(item);
            }
            else if (item.OperationType == UpdateOperationType.Patch)
            {
                ProcessPatchOperation(item);
            }
            else if (item.OperationType == UpdateOperationType.ListUpdate)
            {
                _listUpdate = item;
                // Returning false ends the drain, so this round's flush sends the list reload
                // before anything queued after it.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fans a change of a connected entity out to every published entity whose connection set
        /// for that type contains the id. Example: if published entity A lists connected type X
        /// with {x1}, an update of X/x1 queues a full update for A with the same reason.
        /// </summary>
        private void ProcessUpdateOnUpdateOfConnected(Guid entityId, string entityType, string reason)
        {
            foreach (var (entityInConnectionId, connectionDict) in _lastPublished)
            {
                if (connectionDict != null && connectionDict.TryGetValue(entityType, out var entityIdInSet) && entityIdInSet.Contains(entityId))
                {
                    ProcessUpdateOperation(
                        new NotificationQueueItem
                        {
                            Reason = reason,
                            EntityId = entityInConnectionId,
                            OperationType = UpdateOperationType.Update
                        });
                }
            }
        }

        private void ProcessPatchOperation(NotificationQueueItem item)
        {
            if (!_patches.ContainsKey(item.EntityId!.Value))
            {
                _patches[item.EntityId.Value] = [];
            }
            _patches[item.EntityId.Value].Add(item);
        }

        private void ProcessUpdateOperation(NotificationQueueItem item)
        {
            // A full update drops any patches queued so far for the id, because the whole entity
            // is reloaded and sent instead; patches queued after it are kept.
            _patches.Remove(item.EntityId!.Value);
            _updates[item.EntityId.Value] = item;
        }

        private async Task FlushAndSendAllAsync()
        {
            // Updates are sent before patches, so a patch queued after an update for the same id
            // reaches the subscriber after the reloaded entity.
            foreach (NotificationQueueItem updateItem in _updates.Values)
            {
                await ProcessUpdateAsync(updateItem).ConfigureAwait(false);
            }
            _updates.Clear();
            foreach (var patchList in _patches)
            {
                foreach (var patchItem in patchList.Value)
                {
                    await SendPatchToSubscriberAsync(patchList.Key, patchItem.Patch!).ConfigureAwait(false);
                }
            }
            _patches.Clear();
            if (_listUpdate != null)
            {
                await LoadAndSendListAsync().ConfigureAwait(false);
                _listUpdate = null;
            }
        }

        private async Task ProcessUpdateAsync(NotificationQueueItem item)
        {
            await LoadAndSendEntityUpdateAsync(EntityType, item.EntityId!.Value).ConfigureAwait(false);
        }

        private async Task LoadAndSendEntityUpdateAsync(string entityType, Guid entityId)
        {
            // Entities the subscriber was never sent, or has had removed, are not reloaded.
            if (!_lastPublished.ContainsKey(entityId))
            {
                return;
            }
            var updateEvent = await _genericEntityService.HandleUpdatedEntityAsync(entityType, _query, entityId, CancellationToken.None).ConfigureAwait(false);
            // Only an empty Updated array counts as not found; a null Updated still goes on to be
            // sent.
            if (updateEvent.Updated?.Length == 0)
            {
                _logger.LogDebug("Did not find entity {EntityType}/{EntityId} to send update", entityType, entityId);
                return;
            }
            await SendToSubscriberAsync(updateEvent).ConfigureAwait(false);
        }

        private async Task LoadAndSendListAsync()
        {
            // The currently published ids are passed with the query; a null result sends nothing.
            var updateEvent = await _genericEntityService.HandleCompleteListAsync(EntityType, _query, _lastPublished.Keys, CancellationToken.None).ConfigureAwait(false);
            if (updateEvent != null)
            {
                await SendToSubscriberAsync(updateEvent).ConfigureAwait(false);
            }
        }

        private async Task SendPatchToSubscriberAsync(Guid entityId, IPatch patch)
        {
            // Patches for entities the subscriber does not hold are dropped.
            if (!_lastPublished.ContainsKey(entityId))
            {
                return;
            }

            // A patch travels as a one-item Updated event whose Value is the patch itself;
            // SendToSubscriberAsync recognises this by the IPatch value and leaves _lastPublished
            // unchanged.
            await SendToSubscriberAsync(new EntityListEvent
            {
                ValueType = patch.GetType().Name,
                Updated = [new EntityListEventItem
                {
                    EntityType = EntityType,
                    EntityId = entityId,
                    Value = patch,
                    Connected = null
                }],
                ServerDurationMilliseconds = 0
            }).ConfigureAwait(false);
        }

        private async Task SendToSubscriberAsync(EntityListEvent entityListEvent)
        {
            // The index is taken and incremented before the write, so a write lost to a closed
            // channel still uses up an index.
            entityListEvent.SubscriptionMessageIndex = _messageIndex++;
            try
            {
                // The outbound channel is unbounded, so this write does not wait for the reader.
                await _channel.Writer.WriteAsync(entityListEvent).ConfigureAwait(false);
            }
            catch (ChannelClosedException e)
            {
                _logger.LogDebug(e, "The channel was closed and the notification was not sent");
            }
            // Tilføj til liste over udsendte
            if (entityListEvent.Added?.Any() == true)
            {
                foreach(var added in entityListEvent.Added)
                {
                    _lastPublished[added.EntityId] = added.Connected;
                }
            }
            // Slet fjernede fra liste med udsendte
            if (entityListEvent.Removed?.Any() == true)
            {
                entityListEvent.Removed.Select(i => i.EntityId).ForEachDo(id =>
                {
                    _lastPublished.Remove(id);
                });
            }
            // Tilføje til liste over udsendte, hvis det ikke er en patch
            if (entityListEvent.Updated?.Any() == true && entityListEvent.Updated.First().Value is not IPatch)
            {
                // Only the first item is checked, so the whole event counts as a patch or as a
                // full update.
                foreach (var updated in entityListEvent.Updated)
                {
                    _lastPublished[updated.EntityId] = updated.Connected;
                }
            }
            // Erstat liste med udsendte med ny liste hvis det er en set
            if (entityListEvent.Set?.Any() == true)
            {
                // A Set replaces the whole record, so entities absent from it are forgotten and
                // their later updates and patches are dropped.
                _lastPublished.Clear();
                foreach (var set in entityListEvent.Set)
                {
                    _lastPublished[set.EntityId] = set.Connected;
                }
            }
        }

        public bool IsInterestedIn(IQueryContext context)
        {
            // Only list queries can match a query context; any other query returns false.
            return _query is IListQuery query && query.IsInterestedIn(context);
        }

        public bool IsInterestedIn(IPatch patch)
        {
            return _query.IsInterestedIn(patch);
        }

        public void Dispose()
        {
            // Unregistering keeps later scheduler rounds from calling ProcessAsync. Completing the
            // inbound writer makes later Queue calls fail with ChannelClosedException, and
            // completing the outbound writer lets the reader finish once it has read what is left.
            _scheduler.Unregister(this);
            _notificationRequests.Writer.Complete();
            _channel.Writer.Complete();
        }

        public async Task QueueConnectedUpdateAsync(string entityType, Guid entityId, string reason)
        {
            await _notificationRequests.Writer.WriteAsync(new NotificationQueueItem
            {
                OperationType = UpdateOperationType.Update,
                EntityType = entityType,
                EntityId = entityId,
                Reason = reason
            }).ConfigureAwait(false);
        }

        public async Task QueueUpdateAsync(Guid entityId, string reason)
        {
            await _notificationRequests.Writer.WriteAsync(new NotificationQueueItem
            {
                OperationType = UpdateOperationType.Update,
                EntityId = entityId,
                Reason = reason
            }).ConfigureAwait(false);
        }

        public async Task QueuePatchAsync(Guid entityId, IPatch patch, string reason)
        {
            await _notificationRequests.Writer.WriteAsync(new NotificationQueueItem
            {
                OperationType = UpdateOperationType.Patch,
                EntityId = entityId,
                Patch = patch,
                Reason = reason
            }).ConfigureAwait(false);
        }

        public async ValueTask QueueListUpdateAsync(string reason)
        {
            await _notificationRequests.Writer.WriteAsync(new NotificationQueueItem
            {
                OperationType = UpdateOperationType.ListUpdate,
                Reason = reason
            }).ConfigureAwait(false);
            // Only the welcome list cuts the scheduler's 250 ms pause short, so a new subscriber
            // gets its first list without waiting for the full interval.
            if (reason == "welcome")
            {
                _scheduler.TriggerEarly();
            }
        }
    }
}
