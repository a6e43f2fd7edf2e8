/*
 * Tests the event store aggregate repository and its cache decorator against the store
 * StoreTestKit provides, with a StoreTestAggregate that these tests change only by rename commands
 * carrying its current version. RenameAsync saves renames and LoadAsync rebuilds the aggregate
 * from the events the repository returns. The tests cover reloading after a store restart and
 * rejecting a save from a stale copy. They also cover how the cache decorator handles uncached,
 * expired and unknown aggregates, and snapshots taken by hand and by the subscription-driven
 * worker.
 */
using Microsoft.Extensions.Caching.Memory;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Notification.Internal.Readmodel;
using SollaRix.Server.Eventstore.Persistance.Commands;
using SollaRix.Server.Readmodel.Subscriptions.AggregateSubscriptions;

namespace SollaRix.Server.Tests.Store;

public class EventStoreAggregateTests
{
    /// <summary>
    /// With no stored events the list is empty and the aggregate comes back fresh, which lets the
    /// snapshot test start from an unsaved id.
    /// </summary>
    private static async Task<StoreTestAggregate> LoadAsync(AggregateRepository repository, Guid id) =>
        new(await repository.GetEventsAsync<StoreTestAggregate>(id), StoreTestKit.Log<StoreTestAggregate>());

    /// <summary>
    /// The command carries the aggregate's current VersionNumber; the save does not throw on a
    /// conflict, so callers check IsPersisted or Exceptions.
    /// </summary>
    private static async Task<StoreTestAggregate> RenameAsync(IAggregateRepository repository, StoreTestAggregate aggregate, Guid id, string name)
    {
        aggregate.Process(StoreTestAggregate.Rename(id, aggregate.VersionNumber, name));
        await aggregate.SaveAsync(repository);
        return aggregate;
    }

    [Fact]
    public async Task A_saved_aggregate_loads_again_after_a_restart()
    {
        using var kit = new StoreTestKit();
        var id = Guid.NewGuid();
        var repository = new AggregateRepository(StoreTestKit.Log<AggregateRepository>(), await kit.ConnectAsync(), kit.TypeResolver);
        var aggregate = await RenameAsync(repository, new StoreTestAggregate(new List<IAggregateEvent>(), StoreTestKit.Log<StoreTestAggregate>()), id, "first");
        await RenameAsync(repository, await LoadAsync(repository, id), id, "second");
        Assert.True(aggregate.IsPersisted);

        // Restarting the store and connecting anew shows the events came from storage and not from
        // the first connection.
        kit.Restart();
        var restarted = new AggregateRepository(StoreTestKit.Log<AggregateRepository>(), await kit.ConnectAsync(), kit.TypeResolver);

        var loaded = await LoadAsync(restarted, id);
        Assert.Equal("second", loaded.Name);
        // Versions count from 0: the "first" rename gave version 0 and "second" version 1.
        Assert.Equal(1, loaded.VersionNumber);
        Assert.True(await restarted.ExistsAsync<StoreTestAggregate>(id));
        Assert.False(await restarted.ExistsAsync<StoreTestAggregate>(Guid.NewGuid()));
    }

    [Fact]
    public async Task A_stale_aggregate_is_not_saved_and_reports_a_concurrency_exception()
    {
        using var kit = new StoreTestKit();
        var id = Guid.NewGuid();
        var repository = new AggregateRepository(StoreTestKit.Log<AggregateRepository>(), await kit.ConnectAsync(), kit.TypeResolver);
        await RenameAsync(repository, new StoreTestAggregate(new List<IAggregateEvent>(), StoreTestKit.Log<StoreTestAggregate>()), id, "first");
        // Both copies are loaded at the same version, so the second one to save is stale.
        var one = await LoadAsync(repository, id);
        var other = await LoadAsync(repository, id);

        await RenameAsync(repository, one, id, "by one");
        await RenameAsync(repository, other, id, "by other");

        Assert.True(one.IsPersisted);
        Assert.False(other.IsPersisted);
        // The rejected save records exactly one ConcurrencyException on the aggregate instead of
        // throwing, and the stored name stays "by one".
        Assert.IsType<ConcurrencyException>(Assert.Single(other.Exceptions));
        Assert.Equal("by one", (await LoadAsync(repository, id)).Name);
    }

    [Fact]
    public async Task The_cache_decorator_reads_the_whole_history_after_saving_an_aggregate_it_had_not_cached()
    {
        using var kit = new StoreTestKit();
        var id = Guid.NewGuid();
        var repository = new AggregateRepository(StoreTestKit.Log<AggregateRepository>(), await kit.ConnectAsync(), kit.TypeResolver);
        var cached = new AggregateRepositoryCacheDecorator(StoreTestKit.Log<AggregateRepositoryCacheDecorator>(), repository, new MemoryCache(new MemoryCacheOptions()));
        // Saved directly through the repository, so the cache has no entry for this id yet.
        var aggregate = await RenameAsync(repository, new StoreTestAggregate(new List<IAggregateEvent>(), StoreTestKit.Log<StoreTestAggregate>()), id, "first");

        aggregate.Process(StoreTestAggregate.Rename(id, aggregate.VersionNumber, "second"));
        await aggregate.SaveAsync(cached);

        // Two events, "first" and "second": after saving an aggregate it had not cached, the
        // decorator returns the whole history and not only the event it just saved.
        Assert.Equal(2, (await cached.GetEventsAsync<StoreTestAggregate>(id)).Count);
    }

    /// <summary>
    /// Lets the test move the memory cache's clock forward to expire entries without waiting.
    /// </summary>
    private sealed class TestClock : Microsoft.Extensions.Internal.ISystemClock
    {
        public DateTimeOffset UtcNow { get; set; } = DateTimeOffset.UtcNow;
    }

    [Fact]
    public async Task The_cache_decorator_reloads_a_saved_aggregate_after_a_minute_and_leaves_lists_it_handed_out()
    {
        using var kit = new StoreTestKit();
        var id = Guid.NewGuid();
        var clock = new TestClock();
        var repository = new AggregateRepository(StoreTestKit.Log<AggregateRepository>(), await kit.ConnectAsync(), kit.TypeResolver);
        var cached = new AggregateRepositoryCacheDecorator(StoreTestKit.Log<AggregateRepositoryCacheDecorator>(), repository, new MemoryCache(new MemoryCacheOptions { Clock = clock }));
        await RenameAsync(repository, new StoreTestAggregate(new List<IAggregateEvent>(), StoreTestKit.Log<StoreTestAggregate>()), id, "first");

        // A reader still enumerates the list while the aggregate is saved through the cache.
        var events = await cached.GetEventsAsync<StoreTestAggregate>(id);
        var aggregate = new StoreTestAggregate(events, StoreTestKit.Log<StoreTestAggregate>());
        // The save through the cache runs while the handed-out list is enumerated; Assert.Single
        // below shows the save did not add to that list.
        foreach (var _ in events) await RenameAsync(cached, aggregate, id, "second");
        Assert.Single(events);

        // Saved past the cache by another writer; the cached entry drops after its minute.
        await RenameAsync(repository, aggregate, id, "third");
        clock.UtcNow += TimeSpan.FromMinutes(2);
        // Two minutes on, the entry has expired and the history is read again: "first", "second"
        // and "third" give 3 events.
        Assert.Equal(3, (await cached.GetEventsAsync<StoreTestAggregate>(id)).Count);
    }

    [Fact]
    public async Task The_cache_decorator_does_not_report_an_unknown_aggregate_it_has_read_as_existing()
    {
        using var kit = new StoreTestKit();
        var id = Guid.NewGuid();
        var repository = new AggregateRepository(StoreTestKit.Log<AggregateRepository>(), await kit.ConnectAsync(), kit.TypeResolver);
        var cached = new AggregateRepositoryCacheDecorator(StoreTestKit.Log<AggregateRepositoryCacheDecorator>(), repository, new MemoryCache(new MemoryCacheOptions()));

        // The read finds nothing, and ExistsAsync afterwards still answers false for that id.
        Assert.Empty(await cached.GetEventsAsync<StoreTestAggregate>(id));
        Assert.False(await cached.ExistsAsync<StoreTestAggregate>(id));
    }

    [Fact]
    public async Task Loading_after_a_snapshot_reads_the_snapshot_and_only_the_later_events()
    {
        using var kit = new StoreTestKit();
        var id = Guid.NewGuid();
        var repository = new AggregateRepository(StoreTestKit.Log<AggregateRepository>(), await kit.ConnectAsync(), kit.TypeResolver);
        var aggregate = new StoreTestAggregate(new List<IAggregateEvent>(), StoreTestKit.Log<StoreTestAggregate>());
        // Each rename reloads first, so it carries the stored version: "a", "b" and "c" become
        // versions 0, 1 and 2.
        foreach (var name in new[] { "a", "b", "c" }) aggregate = await RenameAsync(repository, await LoadAsync(repository, id), id, name);
        await repository.TakeSnapshotAsync(aggregate);
        // A second snapshot taken from the reloaded aggregate still leaves loading to begin with a
        // single snapshot.
        await repository.TakeSnapshotAsync(await LoadAsync(repository, id));
        await RenameAsync(repository, await LoadAsync(repository, id), id, "d");

        var events = await repository.GetEventsAsync<StoreTestAggregate>(id);

        Assert.IsType<StoreTestSnapshot>(events[0]);
        // After the snapshot only the "d" rename follows, at version 3; GetAllEventsAsync below
        // still counts all four renames.
        Assert.Equal(3, Assert.IsType<StoreTestRenamed>(Assert.Single(events.Skip(1))).VersionNumber);
        var loaded = await LoadAsync(repository, id);
        Assert.Equal("d", loaded.Name);
        Assert.Equal(3, loaded.VersionNumber);
        Assert.Equal(4, (await repository.GetAllEventsAsync<StoreTestAggregate>(id)).Count);
    }

    [Fact]
    public async Task The_snapshot_worker_stores_a_snapshot_once_enough_events_have_built_up()
    {
        using var kit = new StoreTestKit();
        var id = Guid.NewGuid();
        var connection = await kit.ConnectAsync();
        var repository = new AggregateRepository(StoreTestKit.Log<AggregateRepository>(), connection, kit.TypeResolver);
        // The worker below reads new events through this subscription handler.
        var subscription = new VolatileSubscriptionHandler(StoreTestKit.Log<VolatileSubscriptionHandler>(), connection, kit.TypeResolver,
            StoreTestKit.Policies(), new EventstoreProjectionSynchronizer(StoreTestKit.Log<EventstoreProjectionSynchronizer>(), kit.Projections()),
            kit.Credentials, StoreTestKit.Mediator());
        using var worker = new AggregateSnapshot<StoreTestAggregate>(subscription, repository, StoreTestKit.Log<AggregateSnapshot<StoreTestAggregate>>(), StoreTestKit.Mediator());
        // The worker is started before any save, so both renames below happen after it runs.
        await worker.Handle(new StartReadmodels(100), CancellationToken.None);

        var aggregate = await RenameAsync(repository, new StoreTestAggregate(new List<IAggregateEvent>(), StoreTestKit.Log<StoreTestAggregate>()), id, "a");
        // After one rename no snapshot has been written yet.
        Assert.IsType<StoreTestRenamed>(Assert.Single(await repository.GetEventsAsync<StoreTestAggregate>(id)));
        await RenameAsync(repository, aggregate, id, "b");

        // The snapshot is due at two events (StoreTestSnapshot.NumberOfEventsBeforeSnapshot).
        await StoreTestKit.WaitUntilAsync(() => repository.GetEventsAsync<StoreTestAggregate>(id).Result[0] is StoreTestSnapshot);
        // Loading from the worker's snapshot still gives the last name.
        Assert.Equal("b", (await LoadAsync(repository, id)).Name);
    }
}
