/*
 * Exercises a server stream with room for 3 items in its two full modes, DropOldest and Wait.
 * Items are read back, and the test checks the counters the stream publishes through State.
 */
using System.Reactive.Linq;
using Microsoft.Extensions.Logging.Abstractions;
using RenneTra.Server;
using RenneTra.Shared.Data;
using RenneTra.Shared.Data.Request;

namespace NorraVio.Tests.RenneTra;

/// <summary>
/// What a stream does with an item added while it holds Capacity items.
/// </summary>
public class StreamFullModeTests
{
    /// <summary>
    /// The assertions below expect an item's id to equal the number it was created with.
    /// </summary>
    private static StreamItem Item(int number) => StreamItem.Create(number);

    /// <summary>
    /// Each call builds a new stream named full; acknowledge requests must use that name.
    /// </summary>
    private static IStream CreateStream(StreamFullMode mode) =>
        new StreamFactory(() => NullLogger<global::RenneTra.Server.Stream>.Instance)
            .Create(new StreamConfig("full", capacity: 3, warningAtCapacity: 2, mode)).Value;

    [Fact]
    public async Task Drop_oldest_keeps_the_newest_items_and_counts_the_dropped_ones()
    {
        using var stream = CreateStream(StreamFullMode.DropOldest);

        for (var i = 1; i <= 5; i++)
            await stream.AddItemAsync(Item(i));

        // The figures are taken once a second.
        var state = await stream.State.FirstAsync();
        // Five items into three places: items 1 and 2 are dropped, which leaves 2 dropped and 3
        // queued.
        Assert.Equal(2UL, state.ItemsDropped);
        Assert.Equal(3UL, state.ItemsInQueue);
        Assert.Equal(BufferState.Full, state.BufferState);

        var read = new List<ulong>();
        for (var i = 0; i < 3; i++)
        {
            var item = await stream.ReadStreamItemAsync();
            read.Add(item.StreamItemId.Id);
            await stream.AcknowledgeSendingItemAsync(new AcknowledgeRequest("full", item.StreamItemId));
        }

        // Reads yield the oldest kept item first. Each item is acknowledged before the next read,
        // so none is handed out twice.
        Assert.Equal(new ulong[] { 3, 4, 5 }, read);
    }

    [Fact]
    public async Task Wait_holds_the_writer_until_an_item_is_read()
    {
        using var stream = CreateStream(StreamFullMode.Wait);
        for (var i = 1; i <= 3; i++)
            await stream.AddItemAsync(Item(i));

        // A fourth item added to a full queue: the returned task stays pending.
        var fourth = stream.AddItemAsync(Item(4)).AsTask();
        await Task.Delay(200);
        Assert.False(fourth.IsCompleted);

        // An unacknowledged item is handed out again, and frees its place in the queue only once.
        var first = await stream.ReadStreamItemAsync();
        // Reading twice without acknowledging returns the same instance.
        Assert.Same(first, await stream.ReadStreamItemAsync());
        // The first read frees a place, so the waiting writer finishes. The ten-second limit turns
        // a hang into a failure.
        await fourth.WaitAsync(TimeSpan.FromSeconds(10));

        await stream.AcknowledgeSendingItemAsync(new AcknowledgeRequest("full", first.StreamItemId));
        // Once item 1 is acknowledged, the next read moves on to item 2.
        Assert.Equal(2UL, (await stream.ReadStreamItemAsync()).StreamItemId.Id);
        var state = await stream.State.FirstAsync();
        Assert.Equal(0UL, state.ItemsDropped);
        // The second read of item 1 counts as one re-transfer. Items 2, 3 and 4 remain queued, and
        // nothing was dropped.
        Assert.Equal(1UL, state.ItemsReTransferred);
        Assert.Equal(3UL, state.ItemsInQueue);
    }
}
