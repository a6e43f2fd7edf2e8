/*
 * Runs list subscriptions, the subscription manager and the shared schedulers against an in-memory
 * entity service. A subscription first sends the full list as a welcome, then turns queued
 * patches, updates and connected updates into messages on its channel, which the tests read with a
 * timeout. The shared scheduler runs rounds over its registered processors, and a test can
 * unregister a subscription to run its rounds by hand. The entity service counts how often a
 * single entity is reloaded, so tests can tell a forwarded patch from a reload.
 */
using Microsoft.Extensions.Logging.Abstractions;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Contract.Notifications.Events;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Tests.Foundation;

public class NotificationSchedulingTests
{
    private record ItemDto(Guid Id, string Name) : IServerDto;

    private record NamePatch(string Name) : IPatch;

    private record ListItems : IListQuery<ItemDto>
    {
        /// <summary>
        /// The single-item query is the list query itself, and an item's id is the Id of its DTO.
        /// </summary>
        public IQuery CreateSingleQuery(Guid id) => this;
        public Guid GetIdForModel(ItemDto model) => model.Id;
    }

    /// <summary>
    /// Answers list and single-item queries from a dictionary, the way GenericEntityService answers
    /// them from the database, and counts the single-item loads.
    /// </summary>
    private sealed class InMemoryEntities : IGenericEntityService
    {
        public Dictionary<Guid, ItemDto> Items { get; } = new();
        /// <summary>
        /// Incremented with Interlocked because rounds can run on the scheduler's thread while the
        /// test reads the count.
        /// </summary>
        public int UpdateLoads;

        /// <summary>
        /// Ignores the query and the last published ids, and returns every stored item as the full
        /// set.
        /// </summary>
        public Task<EntityListEvent> HandleCompleteListAsync(string entityType, IQuery query, ICollection<Guid> lastPublishedIds, CancellationToken cancellationToken)
            => Task.FromResult(new EntityListEvent { ValueType = nameof(ItemDto), Set = Items.Values.Select(i => Item(entityType, i)).ToArray() });

        /// <summary>
        /// Loads only the updated entity into Updated, which is empty if the id is unknown.
        /// </summary>
        public Task<EntityListEvent> HandleUpdatedEntityAsync(string entityType, IQuery query, Guid entityIdOfUpdatedItem, CancellationToken cancellationToken)
        {
            Interlocked.Increment(ref UpdateLoads);
            return Task.FromResult(new EntityListEvent { ValueType = nameof(ItemDto), Updated = Items.Values.Where(i => i.Id == entityIdOfUpdatedItem).Select(i => Item(entityType, i)).ToArray() });
        }

        /// <summary>
        /// Every item is connected to OwnerId under "Owner", which is how a connected update of the
        /// owner finds the items that refer to it.
        /// </summary>
        private static EntityListEventItem Item(string entityType, ItemDto item)
            => new() { EntityType = entityType, EntityId = item.Id, Value = item, Connected = new Dictionary<string, ISet<Guid>> { ["Owner"] = new HashSet<Guid> { OwnerId } } };
    }

    private static readonly Guid OwnerId = Guid.NewGuid();

    private static async Task<EntityListEvent> NextAsync(NotificationSubscription subscription)
    {
        // ReadAsync throws when the five seconds run out, so a missing message fails the test
        // instead of hanging it.
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(5));
        return await subscription.ChannelReader.ReadAsync(timeout.Token);
    }

    [Fact]
    public async Task A_subscription_gets_the_welcome_list_then_patches_and_updates_of_what_it_was_sent()
    {
        var entities = new InMemoryEntities();
        var a = new ItemDto(Guid.NewGuid(), "a");
        entities.Items[a.Id] = a;
        using var scheduler = new NotificationSharedScheduler(NullLogger<NotificationSharedScheduler>.Instance);
        var factory = new SubscriptionFactory(() => NullLogger<NotificationSubscription>.Instance, () => entities, scheduler);

        // Creating the subscription through the factory delivers the welcome list, which is read
        // first below.
        using var subscription = await factory.CreateAsync("Item", new ListItems());

        var welcome = await NextAsync(subscription);
        Assert.Equal([a.Id], welcome.Set!.Select(i => i.EntityId));
        // Message indexes start at 0 for each subscription and rise by one with each message.
        Assert.Equal(0, welcome.SubscriptionMessageIndex);

        // A patch of an entity the subscriber never got is dropped; one of a sent entity is passed on.
        await subscription.QueuePatchAsync(Guid.NewGuid(), new NamePatch("ghost"), "renamed");
        await subscription.QueuePatchAsync(a.Id, new NamePatch("b"), "renamed");
        var patch = await NextAsync(subscription);
        Assert.Equal(new NamePatch("b"), Assert.Single(patch.Updated!).Value);
        Assert.Equal(1, patch.SubscriptionMessageIndex);
        // The patch is sent as it was queued, with no reload from the entity service.
        Assert.Equal(0, entities.UpdateLoads);

        // An update of a connected entity reloads the entities that refer to it, once.
        entities.Items[a.Id] = a with { Name = "c" };
        // The owner id reaches item a through its Connected map, and the reloaded value carries
        // the new name.
        await subscription.QueueConnectedUpdateAsync("Owner", OwnerId, "owner changed");
        var update = await NextAsync(subscription);
        Assert.Equal(a with { Name = "c" }, Assert.Single(update.Updated!).Value);
        Assert.Equal(1, entities.UpdateLoads);
    }

    [Fact]
    public async Task An_update_replaces_the_pending_patches_of_the_same_entity()
    {
        var entities = new InMemoryEntities();
        var a = new ItemDto(Guid.NewGuid(), "a");
        entities.Items[a.Id] = a;
        using var scheduler = new NotificationSharedScheduler(NullLogger<NotificationSharedScheduler>.Instance);
        using var subscription = new NotificationSubscription("Item", new ListItems(), NullLogger<NotificationSubscription>.Instance, entities, scheduler);
        // Unregistered, so the test decides when a round runs.
        scheduler.Unregister(subscription);
        await subscription.QueueListUpdateAsync("welcome");
        // One manual round sends the queued welcome, which is read off the channel next.
        Assert.False(await subscription.ProcessAsync());
        await NextAsync(subscription);

        await subscription.QueuePatchAsync(a.Id, new NamePatch("b"), "renamed");
        await subscription.QueueUpdateAsync(a.Id, "changed");
        // Both the patch and the update of the same entity are pending when this round runs.
        await subscription.ProcessAsync();

        var sent = await NextAsync(subscription);
        // The value is the reloaded ItemDto, not the NamePatch, and no second message follows it.
        Assert.IsType<ItemDto>(Assert.Single(sent.Updated!).Value);
        Assert.False(subscription.ChannelReader.TryRead(out _));
    }

    [Fact]
    public void The_manager_finds_subscriptions_by_entity_type_until_they_are_removed()
    {
        using var scheduler = new NotificationSharedScheduler(NullLogger<NotificationSharedScheduler>.Instance);
        var entities = new InMemoryEntities();
        using var items = new NotificationSubscription("Item", new ListItems(), NullLogger<NotificationSubscription>.Instance, entities, scheduler);
        using var others = new NotificationSubscription("Other", new ListItems(), NullLogger<NotificationSubscription>.Instance, entities, scheduler);
        var manager = new SubscriptionManager();

        manager.RegisterListSubscription(items);
        // Registering the same subscription twice keeps only one entry.
        manager.RegisterListSubscription(items);
        manager.RegisterListSubscription(others);

        Assert.Same(items, Assert.Single(manager.FindListSubscriptions("Item")));
        // Removal returns true only while the subscription is still registered.
        Assert.True(manager.RemoveSubscription(items));
        Assert.False(manager.RemoveSubscription(items));
        Assert.Empty(manager.FindListSubscriptions("Item"));
        Assert.Single(manager.FindListSubscriptions("Other"));
    }

    /// <summary>
    /// Passes each round's number, counted from 1, to onRound and returns its result. A throwing
    /// onRound fails the round after the round has been counted.
    /// </summary>
    private sealed class CountingProcessor(Func<int, bool> onRound) : IScheduledProcessor
    {
        public int Rounds;
        public Task<bool> ProcessAsync() => Task.FromResult(onRound(Interlocked.Increment(ref Rounds)));
    }

    [Fact]
    public async Task A_failing_processor_does_not_stop_the_shared_loop()
    {
        using var scheduler = new BasicSharedScheduler(NullLogger.Instance);
        var failing = new CountingProcessor(_ => throw new InvalidOperationException("broken"));
        var healthy = new CountingProcessor(_ => false);
        scheduler.Register(failing);
        scheduler.Register(healthy);

        // Polls every 20 ms, for up to five seconds, until the healthy processor has had three
        // rounds.
        var deadline = DateTime.UtcNow.AddSeconds(5);
        while (healthy.Rounds < 3 && DateTime.UtcNow < deadline)
            await Task.Delay(20);

        Assert.True(healthy.Rounds >= 3);
        // The failing processor kept being called each round, even though it throws every time.
        Assert.True(failing.Rounds >= 3);
        scheduler.Unregister(failing);
        var roundsAfterUnregister = failing.Rounds;
        await Task.Delay(300);
        // After unregistering, at most one more round, one already under way, may still reach the
        // failing processor.
        Assert.InRange(failing.Rounds, roundsAfterUnregister, roundsAfterUnregister + 1);
    }
}
