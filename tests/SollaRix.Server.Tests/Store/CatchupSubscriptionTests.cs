/*
 * Tests a read model builder that follows the event store through a catch-up subscription and
 * writes read models to MongoDB. SaveRenamesAsync saves each rename as its own event of one
 * aggregate. StartBuilderAsync wires a builder to a read model database and its saved position,
 * then starts it with a StartReadmodels message. The tests wait for the read models to reflect
 * saved events. They check a full rebuild into an empty database, a resume from a saved position
 * after a restart, and a projection built for a list of aggregate types.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Notification.Internal.Readmodel;
using SollaRix.Server.Eventstore.Persistance.Commands;
using SollaRix.Server.Readmodel.Queries.MongoDb;
using SollaRix.Server.Readmodel.Subscriptions.Position;

namespace SollaRix.Server.Tests.Store;

public class CatchupSubscriptionTests
{
    private static async Task SaveRenamesAsync(StoreTestKit kit, Guid id, params string[] names)
    {
        var repository = new AggregateRepository(StoreTestKit.Log<AggregateRepository>(), await kit.ConnectAsync(), kit.TypeResolver);
        foreach (var name in names)
        {
            // The aggregate is rebuilt from its stored events for every name, so each rename
            // carries the current VersionNumber.
            var aggregate = new StoreTestAggregate(await repository.GetEventsAsync<StoreTestAggregate>(id), StoreTestKit.Log<StoreTestAggregate>());
            aggregate.Process(StoreTestAggregate.Rename(id, aggregate.VersionNumber, name));
            await aggregate.SaveAsync(repository);
            Assert.True(aggregate.IsPersisted);
        }
    }

    /// <summary>A read model builder as the server starts it, over the given read model database.</summary>
    private static async Task<(StoreTestListReadModelBuilder Builder, MongoReadModelRepository<StoreTestReadModel> ReadModels)> StartBuilderAsync(
        StoreTestKit kit, MongoDB.Driver.IMongoDatabase database, ProjectionSettings? settings = null)
    {
        var readModels = new MongoReadModelRepository<StoreTestReadModel>(StoreTestKit.Log<MongoReadModelRepository<StoreTestReadModel>>(), database);
        var builder = new StoreTestListReadModelBuilder(readModels, kit.CatchupSubscription(await kit.ConnectAsync()),
            new MongoAggregatePositionRepository<StoreTestListReadModelBuilder>(database), StoreTestKit.Mediator(),
            settings ?? new ProjectionSettings(typeof(StoreTestAggregate), typeof(StoreTestListReadModelBuilder)));
        await builder.Handle(new StartReadmodels(100), CancellationToken.None);
        return (builder, readModels);
    }

    [Fact]
    public async Task The_read_model_follows_saved_events_and_is_rebuilt_from_the_store_after_a_restart()
    {
        using var kit = new StoreTestKit();
        var first = Guid.NewGuid();
        var second = Guid.NewGuid();
        // Two renames give the first aggregate version 1 and the name b.
        await SaveRenamesAsync(kit, first, "a", "b");

        // A new, empty read model database forces the builder to read everything from the store.
        var (builder, readModels) = await StartBuilderAsync(kit, StoreTestKit.NewReadModelDatabase());
        await StoreTestKit.WaitUntilAsync(() => readModels.Get().Any(item => item.Name == "b"));
        await SaveRenamesAsync(kit, second, "live");
        await StoreTestKit.WaitUntilAsync(() => readModels.Get().Count() == 2);
        builder.Dispose();

        kit.Restart();
        // Another empty database after the restart, so both read models must be rebuilt from the
        // stored events.
        var (rebuilt, rebuiltReadModels) = await StartBuilderAsync(kit, StoreTestKit.NewReadModelDatabase());
        await StoreTestKit.WaitUntilAsync(() => rebuiltReadModels.Get().Count() == 2);
        rebuilt.Dispose();

        var names = rebuiltReadModels.Get().ToDictionary(item => item.ResponseId, item => (item.Name, item.VersionNumber));
        Assert.Equal(("b", 1L), names[first]);
        // One rename leaves the second aggregate at version 0.
        Assert.Equal(("live", 0L), names[second]);
    }

    [Fact]
    public async Task A_restart_with_the_saved_position_goes_on_after_the_last_handled_event()
    {
        using var kit = new StoreTestKit();
        var before = Guid.NewGuid();
        var after = Guid.NewGuid();
        await SaveRenamesAsync(kit, before, "before");
        // This database is kept and reused on restart, so the builder finds the position it saved.
        var database = StoreTestKit.NewReadModelDatabase();
        var (builder, readModels) = await StartBuilderAsync(kit, database);
        await StoreTestKit.WaitUntilAsync(() => readModels.Get().Any());
        builder.Dispose();
        kit.Restart();
        // The read models are cleared, so whatever shows up again was handled after the restart.
        await readModels.DeleteAllAsync();

        await SaveRenamesAsync(kit, after, "after");
        var (restarted, _) = await StartBuilderAsync(kit, database);
        await StoreTestKit.WaitUntilAsync(() => readModels.Get().Any());
        restarted.Dispose();

        // Events are handled in store order, so a replay from the start would have brought "before" back first.
        Assert.Equal(after, Assert.Single(readModels.Get()).ResponseId);
        // The position the restarted builder saved is read straight from the read model database.
        Assert.Equal(1, new MongoAggregatePositionRepository<StoreTestListReadModelBuilder>(database).GetLastPosition().Position);
    }

    [Fact]
    public async Task A_read_model_over_several_aggregate_types_reads_the_projection_the_store_builds()
    {
        using var kit = new StoreTestKit();
        var id = Guid.NewGuid();
        await SaveRenamesAsync(kit, id, "a");
        // Settings built from a list of aggregate types rather than a single one.
        var settings = new ProjectionSettings(new List<Type> { typeof(StoreTestAggregate) }, typeof(StoreTestListReadModelBuilder));

        var (builder, readModels) = await StartBuilderAsync(kit, StoreTestKit.NewReadModelDatabase(), settings);
        await SaveRenamesAsync(kit, id, "b");
        await StoreTestKit.WaitUntilAsync(() => readModels.Get().Any(item => item.Name == "b"));
        builder.Dispose();

        // The store holds exactly one continuous projection under the settings' name, and it is
        // running.
        var projection = Assert.Single(await kit.Projections().ListContinuousAsync(kit.Credentials), item => item.EffectiveName == settings.ProjectionName);
        Assert.Equal("Running", projection.Status);
    }
}
