/*
 * Holds list subscriptions grouped by entity type in a frozen dictionary of frozen sets, and
 * replaces the whole dictionary on every change. Register and remove run one at a time under a
 * write lock. Each copies every set into a mutable HashSet, applies its change, then freezes the
 * result and publishes it through a volatile field. Lookups and the connected-update pass read
 * whichever snapshot is current without locking, so they see either the old state or the new one,
 * never a half-built one. Because every write copies all sets, writes cost grows with the total
 * number of subscriptions.
 */
using System.Collections.Concurrent;
using System.Collections.Frozen;
using System.Collections.Immutable;
using System.Threading.Channels;
using SollaRix.Server.Contract.Notifications.Events;
using SollaRix.Server.Utils.Common.CQRS;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Contract.Notifications;

public class SubscriptionManager
{
    // Immutable dictionary for fast lookups without locks
    private volatile FrozenDictionary<string, FrozenSet<NotificationSubscription>> _listSubscriptions = 
        FrozenDictionary<string, FrozenSet<NotificationSubscription>>.Empty;
    
    // Lock object for the rare write operations
    private readonly object _writeLock = new();

    public void RegisterListSubscription(NotificationSubscription subscription)
    {
        lock (_writeLock)
        {
            // Writes happen only under this lock, so this read is the newest snapshot and no other
            // writer can replace it before the swap below.
            var currentDict = _listSubscriptions;
            
            // Create a new dictionary with the updated subscription set
            var newDict = new Dictionary<string, HashSet<NotificationSubscription>>(currentDict.Count + 1);
            foreach (var kvp in currentDict)
            {
                newDict[kvp.Key] = new HashSet<NotificationSubscription>(kvp.Value);
            }
            
            // If the subscription is already in the set, HashSet.Add leaves it unchanged, but the
            // dictionary is still rebuilt and republished.
            if (newDict.TryGetValue(subscription.EntityType, out var existingSet))
            {
                existingSet.Add(subscription);
            }
            else
            {
                newDict[subscription.EntityType] = new HashSet<NotificationSubscription> { subscription };
            }
            
            // Atomically update the read-only dictionary
            _listSubscriptions = newDict.ToFrozenDictionary(
                kvp => kvp.Key,
                kvp => kvp.Value.ToFrozenSet()
            );
        }
    }

    public bool RemoveSubscription(NotificationSubscription subscription)
    {
        lock (_writeLock)
        {
            var currentDict = _listSubscriptions;
            // An entity type with no set cannot hold the subscription, so the method returns
            // before copying anything.
            if (!currentDict.TryGetValue(subscription.EntityType, out var currentSet))
            {
                return false;
            }

            // Create a new dictionary with the subscription removed
            var newDict = new Dictionary<string, HashSet<NotificationSubscription>>(currentDict.Count);
            bool removed = false;
            
            foreach (var kvp in currentDict)
            {
                var set = new HashSet<NotificationSubscription>(kvp.Value);
                
                if (kvp.Key == subscription.EntityType)
                {
                    removed = set.Remove(subscription);
                    // Only add non-empty sets to the new dictionary
                    if (set.Count > 0)
                    {
                        newDict[kvp.Key] = set;
                    }
                }
                else
                {
                    newDict[kvp.Key] = set;
                }
            }
            
            // When nothing was removed, the copied dictionary is discarded and the published
            // snapshot stays untouched.
            if (!removed)
            {
                return false;
            }
            
            // Atomically update the read-only dictionary
            _listSubscriptions = newDict.ToFrozenDictionary(
                kvp => kvp.Key,
                kvp => kvp.Value.ToFrozenSet()
            );
            
            return true;
        }
    }

    // Read methods - lock-free for reads
    public IEnumerable<NotificationSubscription> FindListSubscriptions(string entityType)
    {
        // Direct lock-free read from the immutable dictionary
        return _listSubscriptions.TryGetValue(entityType, out var subs) 
            ? subs 
            : Array.Empty<NotificationSubscription>();
    }

    public IEnumerable<NotificationSubscription> FindListSubscriptions(string entityType, Guid entityId)
    {
        return FindListSubscriptions(entityType);
    }

    // The NotifyConnectedAsync method only reads from the immutable dictionary,
    // so it needs no lock.
    public async ValueTask NotifyConnectedAsync(string entityType, Guid entityId, string reason)
    {
        // Taking a local reference fixes the snapshot for the whole loop, so concurrent register
        // or remove calls cannot change what is iterated.
        var currentDict = _listSubscriptions;
        
        // This goes over every subscription of every entity type, not only those registered under
        // the given entityType. The type is simply passed along to each subscription.
        foreach (var set in currentDict.Values)
        {
            foreach (var subscription in set)
            {
                // Each call is awaited before the next starts, so subscriptions are queued one
                // after another in set order.
                await subscription.QueueConnectedUpdateAsync(entityType, entityId, reason).ConfigureAwait(false);
            }
        }
    }
}
