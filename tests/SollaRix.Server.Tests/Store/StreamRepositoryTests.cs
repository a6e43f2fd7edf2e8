/*
 * Checks the stream store against a connection from StoreTestKit, with a fresh kit and stream id
 * in each test. StreamRepository persists, trims and deletes the records of one stream.
 * StreamVolatileSubscription hands an observer only the records written after it starts.
 * StreamCatchupSubscription replays from a saved position, then switches to live records, passing
 * positions to a save callback and calling isLiveCallback once it has caught up. Callbacks fill a
 * ConcurrentQueue because they may run off the test thread, and WaitUntilAsync polls for a
 * condition instead of waiting a fixed time.
 */
using System.Collections.Concurrent;
using System.Reactive;
using System.Threading.Channels;
using SollaRix.Server.Contract.Infrastructure.Streams;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Infrastructure.Streams.Events;
using SollaRix.Server.Eventstore.Persistance.Commands;
using SollaRix.Server.Readmodel.Subscriptions.StreamSubscriptions;

namespace SollaRix.Server.Tests.Store;

/// <summary>
/// Record type whose single integer lets the tests check which records arrived and in what order.
/// </summary>
public class StoreTestStreamValue : StreamBase
{
    public int Value { get; set; }
}

public class StreamRepositoryTests
{
    /// <summary>
    /// Each call makes a distinct record with a new event id, so three calls with the same stream
    /// id give three records of that stream.
    /// </summary>
    private static StoreTestStreamValue Value(Guid streamId, int value) =>
        new() { StreamId = streamId, EventId = Guid.NewGuid(), Created = DateTimeOffset.Now, Value = value };

    [Fact]
    public async Task Stream_records_are_kept_in_order_limited_and_deleted()
    {
        using var kit = new StoreTestKit();
        var repository = new StreamRepository(await kit.ConnectAsync(), StoreTestKit.Log<StreamRepository>());
        var id = Guid.NewGuid();
        // A stream that was never written answers null here, not an error.
        Assert.Null(await repository.GetFirstRecordAsync<StoreTestStreamValue>(id));

        foreach (var value in new[] { 1, 2, 3 })
            Assert.True((await repository.PersistAsync(Value(id, value))).IsSuccessful);

        Assert.True(await repository.ExistsAsync(id));
        // The first record is the one persisted first, value 1 of 1, 2, 3.
        Assert.Equal(1, (await repository.GetFirstRecordAsync<StoreTestStreamValue>(id))!.Value);

        // With at most two records kept, the first one is gone.
        await repository.SetLimitAsync(id, 2);
        Assert.Null(await repository.GetFirstRecordAsync<StoreTestStreamValue>(id));
        // The answer above is null rather than value 2, so the first record means the stream's
        // first position, which the limit removed; the two remaining records keep the stream in
        // existence.
        Assert.True(await repository.ExistsAsync(id));

        await repository.DeleteAsync(id);
        // DeleteAsync removes the whole stream, not only its records.
        Assert.False(await repository.ExistsAsync(id));
    }

    [Fact]
    public async Task A_live_stream_subscription_hands_each_new_record_to_its_observer()
    {
        using var kit = new StoreTestKit();
        var connection = await kit.ConnectAsync();
        var repository = new StreamRepository(connection, StoreTestKit.Log<StreamRepository>());
        var id = Guid.NewGuid();
        // Record 1 is written before the subscription starts, so the live subscription must not
        // deliver it.
        await repository.PersistAsync(Value(id, 1));
        var received = new ConcurrentQueue<int>();
        var completed = false;
        // The subscription shares the repository's connection, so it sees what the repository
        // writes.
        var subscription = new StreamVolatileSubscription(StoreTestKit.Log<StreamVolatileSubscription>(), connection, kit.TypeResolver);

        // OnNext casts each event to the test record and queues its value; OnCompleted sets the
        // flag that is asserted after Stop.
        await subscription.StartAsync(Observer.Create<IStreamEvent>(@event => received.Enqueue(((StoreTestStreamValue)@event).Value), () => completed = true), id, "test");
        await repository.PersistAsync(Value(id, 2));
        await repository.PersistAsync(Value(id, 3));
        await StoreTestKit.WaitUntilAsync(() => received.Count == 2);
        // Stop runs only after both live records arrived, and it is what completes the observer.
        subscription.Stop();

        Assert.Equal(new[] { 2, 3 }, received);
        Assert.True(completed);
        // The count covers only the two live records, not record 1 written before the start.
        Assert.Equal(2, subscription.NumberOfEventsProcessed);
    }

    /// <summary>
    /// Satisfies the catch-up subscription's channel provider with an unbounded channel that the
    /// test never reads.
    /// </summary>
    private sealed class StreamChannel : IExperimentStreamChannelProvider
    {
        private readonly Channel<ExperimentStreamChannelInfo> _channel = Channel.CreateUnbounded<ExperimentStreamChannelInfo>();
        public ChannelWriter<ExperimentStreamChannelInfo> GetWriter() => _channel.Writer;
    }

    [Fact]
    public async Task A_stream_catch_up_goes_on_after_the_saved_position_and_then_live()
    {
        using var kit = new StoreTestKit();
        var connection = await kit.ConnectAsync();
        var repository = new StreamRepository(connection, StoreTestKit.Log<StreamRepository>());
        var id = Guid.NewGuid();
        foreach (var value in new[] { 1, 2, 3 }) await repository.PersistAsync(Value(id, value));
        var received = new ConcurrentQueue<int>();
        // Last position handed to the save callback, or null until one is saved.
        long? saved = null;
        var live = false;
        var subscription = new StreamCatchupSubscription(StoreTestKit.Log<StreamCatchupSubscription>(), connection, kit.TypeResolver, new StreamChannel());
        await subscription.RegisterAsync(items =>
            {
                foreach (var item in items) received.Enqueue(((StoreTestStreamValue)item.StreamEvent).Value);
                return Task.CompletedTask;
            },
            position =>
            {
                saved = position.Position;
                return Task.CompletedTask;
            },
            isLiveCallback: () =>
            {
                live = true;
                return Task.CompletedTask;
            });

        // Position 0 is the first record, handled before the restart.
        await subscription.StartAsync(new PositionSavePoint { Id = "export", Position = 0 }, id, "export", TimeSpan.FromMilliseconds(50));
        // Waiting for live first means value 4 is written after the switch and arrives through the
        // live path.
        await StoreTestKit.WaitUntilAsync(() => live);
        await repository.PersistAsync(Value(id, 4));
        await StoreTestKit.WaitUntilAsync(() => received.Count == 3);
        subscription.Stop();

        // Value 1 is skipped because position 0 counts as handled; 2 and 3 come from catch-up and
        // 4 from live.
        Assert.Equal(new[] { 2, 3, 4 }, received);
        // Values 1 to 4 sit at positions 0 to 3, so the last save is 3; saving can lag behind the
        // handler, so this polls instead of asserting.
        await StoreTestKit.WaitUntilAsync(() => saved == 3);
    }

    [Fact]
    public async Task A_batch_whose_processor_threw_is_handed_over_again_with_the_next_one()
    {
        using var kit = new StoreTestKit();
        var connection = await kit.ConnectAsync();
        var repository = new StreamRepository(connection, StoreTestKit.Log<StreamRepository>());
        var id = Guid.NewGuid();
        foreach (var value in new[] { 1, 2 }) await repository.PersistAsync(Value(id, value));
        var received = new ConcurrentQueue<int>();
        var calls = 0;
        long? saved = null;
        var live = false;
        var subscription = new StreamCatchupSubscription(StoreTestKit.Log<StreamCatchupSubscription>(), connection, kit.TypeResolver, new StreamChannel());
        await subscription.RegisterAsync(items =>
            {
                // The first batch meets a read model that is briefly away.
                if (++calls == 1) throw new IOException("read model away");
                foreach (var item in items) received.Enqueue(((StoreTestStreamValue)item.StreamEvent).Value);
                return Task.CompletedTask;
            },
            position =>
            {
                saved = position.Position;
                return Task.CompletedTask;
            },
            isLiveCallback: () =>
            {
                live = true;
                return Task.CompletedTask;
            });

        // Position -1 means nothing was handled yet, so catch-up starts with value 1 at position
        // 0.
        await subscription.StartAsync(new PositionSavePoint { Id = "log", Position = -1 }, id, "log", TimeSpan.FromMilliseconds(50));
        // Value 3 is written only after the first, throwing call has happened.
        await StoreTestKit.WaitUntilAsync(() => calls > 0);
        await repository.PersistAsync(Value(id, 3));
        await StoreTestKit.WaitUntilAsync(() => received.Contains(3));
        subscription.Stop();

        // The failed batch lost nothing: 1 and 2 arrive again, before 3 and in order.
        Assert.Equal(new[] { 1, 2, 3 }, received);
        // Position 2 is value 3's, the last record handled.
        Assert.Equal(2, saved);
        Assert.True(live);
    }
}
