/*
 * Buffers stream items in a bounded channel between producers and a reader, which is handed one
 * item at a time and must acknowledge it before getting the next. Counters of added, dropped,
 * transferred and re-transferred items give the queue length, which is compared with the capacity
 * and warning level to set a buffer state. A shared one-second timer, started in the constructor,
 * rebuilds the LastState snapshot and then zeroes the per-second rates. Dispose stops the timer
 * and completes the channel.
 */
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Channels;
using RenneTra.Shared.Data;
using RenneTra.Shared.Data.Request;
using Microsoft.Extensions.Logging;

namespace RenneTra.Server;

public class Stream : IStream
{
    private readonly ILogger<Stream> _logger;
    private readonly IDisposable _messagePerSecondResetDisposable;
    private readonly Channel<StreamItem> _streamChannel;
    /// <summary>
    /// Interlocked updates these counters, so concurrent writers and the reader can change them;
    /// the queue length comes from them, not from the channel.
    /// </summary>
    private ulong _itemsAdded;
    private int _itemsAddedPerSecond;
    private int _itemsTransferredPerSecond;
    private ulong _itemsDropped;
    private ulong _itemsReTransferred;
    private ulong _itemsTransferred;
    private ulong _lastAssignedItemId;

    public Stream(ILogger<Stream> logger,
        string streamName,
        int capacity = 1000,
        StreamFullMode fullMode = StreamFullMode.Wait,
        int warningAtCapacity = 900)
    {
        _logger = logger;
        if (capacity <= 0) throw new ArgumentException("Capacity must be bigger than null", nameof(capacity));

        if (string.IsNullOrWhiteSpace(streamName))
            throw new ArgumentException("StreamName must not be Null, Empty or Whitespace", nameof(streamName));

        LastState = new CurrentStreamState { StreamName = streamName };
        StreamName = streamName;
        Capacity = capacity;
        FullMode = fullMode;
        WarningAtCapacity = warningAtCapacity;
        // Several producers and readers may use the channel at once; when it is full, it waits or
        // drops according to the mapped mode.
        _streamChannel = Channel.CreateBounded<StreamItem>(new BoundedChannelOptions(Capacity)
            { FullMode = FullMode.ToBoundedChannelFullMode(), SingleReader = false, SingleWriter = false });

        // Each tick takes a snapshot before zeroing the rates, so a published rate is the count
        // for the preceding second; Finally rebuilds the state once more when the shared
        // subscription ends.
        _stateObservable = Observable
            .Interval(TimeSpan.FromSeconds(1), NewThreadScheduler.Default)
            .Finally(BuildState)
            .Select(_ =>
            {
                BuildState();
                Interlocked.Exchange(ref _itemsAddedPerSecond, 0);
                Interlocked.Exchange(ref _itemsTransferredPerSecond, 0);
                return LastState;
            })
            .Publish()
            .RefCount();

        // Keeps the shared timer running for the stream's whole life, so rates reset even with no
        // outside subscriber.
        _messagePerSecondResetDisposable = _stateObservable.Subscribe();
        BuildState();
    }

    public int WarningAtCapacity { get; }

    private readonly Subject<CurrentStreamState> _stateSubject = new();
    private StreamItem? _lastAddedItem;
    private StreamItem? _transferringItem;
    private readonly IObservable<CurrentStreamState> _stateObservable;

    private void BuildState()
    {
        // An item that was read but not yet acknowledged still counts as queued, because the
        // transferred count only rises on acknowledgement.
        var current = CalculateItemsInQueue(_itemsAdded, _itemsTransferred, _itemsDropped);

        LastState = LastState with
        {
            RateAddsPerSecond = _itemsAddedPerSecond,
            RateTransferPerSecond = _itemsTransferredPerSecond,
            ItemsAdded = _itemsAdded,
            ItemsDropped = _itemsDropped,
            ItemsTransferred = _itemsTransferred,
            ItemsReTransferred = _itemsReTransferred,
            ItemsInQueue = current,
            BufferState = CalculateBufferState(current, Capacity, WarningAtCapacity),
            LastAddedItemType = _lastAddedItem?.ItemType ?? string.Empty,
            LastTransferredItemType = _transferringItem?.ItemType ?? string.Empty
        };
    }


    public void Dispose()
    {
        _messagePerSecondResetDisposable.Dispose();
        Complete();
        _stateSubject.Dispose();
    }


    public IObservable<CurrentStreamState> State => _stateObservable;

    public string StreamName { get; }
    public int Capacity { get; }
    public StreamFullMode FullMode { get; }
    public StreamItem? TransferringItem => _transferringItem;
    public CurrentStreamState LastState { get; private set; }

    public async ValueTask AddItemAsync(StreamItem item, CancellationToken token = default)
    {
        _logger.LogTrace("{StreamName}-> Trying to add Item. Item: {@Item}", StreamName, item);
        // Every add takes the next sequence number, as every add bumps the added count, so a single
        // writer keeps its ids and concurrent writers get distinct ones.
        var itemId = Interlocked.Increment(ref _lastAssignedItemId);
        try
        {
            // False means the writer was completed; in Wait mode this also waits for free space.
            if (await _streamChannel.Writer.WaitToWriteAsync(token).ConfigureAwait(false))
            {
                // With capacity 1000, counts of added 1005, transferred 4 and dropped 1 give 1000
                // queued. A drop mode then counts a drop and still writes, so the queued count
                // stays at 1000, and the channel's own rule discards an item.
                if (CalculateItemsInQueue(_itemsAdded, _itemsTransferred, _itemsDropped) >= (ulong)Capacity)
                    switch (FullMode)
                    {
                        case StreamFullMode.DropNewest:
                        case StreamFullMode.DropWrite:
                        case StreamFullMode.DropOldest:
                            Interlocked.Increment(ref _itemsDropped);
                            await WaitForAddingNewItemAsync(item, itemId, token).ConfigureAwait(false);
                            return;
                    }

                await WaitForAddingNewItemAsync(item, itemId, token).ConfigureAwait(false);
            }
            else
            {
                // A completed channel rejects the item, so it counts as both added and dropped and
                // the queue length does not change.
                Interlocked.Increment(ref _itemsAdded);
                Interlocked.Increment(ref _itemsDropped);
                Interlocked.Increment(ref _itemsAddedPerSecond);
                BuildState();
            }
        }
        catch (OperationCanceledException)
        {
            Interlocked.Increment(ref _itemsAdded);
            Interlocked.Increment(ref _itemsDropped);
            Interlocked.Increment(ref _itemsAddedPerSecond);
            BuildState();
        }
    }

    private void Complete()
    {
        try
        {
            // After completion, readers take what remains and WaitToReadAsync then returns false;
            // a second completion throws ChannelClosedException, which is only logged.
            _streamChannel.Writer.Complete();
        }
        catch (ChannelClosedException e)
        {
            _logger.LogError(e, "Channel already closed");
        }
    }

    public async ValueTask<bool> WaitToReadStreamItemAsync(CancellationToken token = default)
    {
        try
        {
            // False means either that the channel is completed and empty or that the wait was
            // cancelled.
            return await _streamChannel.Reader.WaitToReadAsync(token).ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
            return false;
        }
    }

    public async ValueTask<StreamItem> ReadStreamItemAsync(CancellationToken token = default)
    {
        // Until AcknowledgeSendingItemAsync clears it, the same unacknowledged item is returned on
        // every read and counted as re-transferred.
        if (TransferringItem != null)
        {
            Interlocked.Increment(ref _itemsReTransferred);
            return TransferringItem;
        }

        var read = await _streamChannel.Reader.ReadAsync(token).ConfigureAwait(false);
        Interlocked.Exchange(ref _transferringItem, read);
        return _transferringItem;
    }

    public ValueTask AcknowledgeSendingItemAsync(AcknowledgeRequest request)
    {
        // A mismatched id leaves the item in transfer and no counter changes, so the next read
        // returns it again.
        if (_transferringItem != null && _transferringItem.StreamItemId != request.StreamItemId)
        {
            _logger.LogWarning(
                "ItemId to mark as transferred does not equals transferring Item. Confirmation ItemId: {ItemId}, ItemId waiting for: {WaitingItemId}",
                request.StreamItemId,
                _transferringItem.StreamItemId);

            return ValueTask.CompletedTask;
        }

        _logger.LogTrace("{StreamName}-> Acknowledged Item. Removing from Queue. Item: {@Item}", StreamName,
            _transferringItem);
        // Clearing the item lets the next read take a new one from the channel.
        Interlocked.Exchange(ref _transferringItem, null);
        Interlocked.Increment(ref _itemsTransferred);
        Interlocked.Increment(ref _itemsTransferredPerSecond);
        return ValueTask.CompletedTask;
    }

    private static BufferState CalculateBufferState(ulong itemsInQueue, int capacity, int warningAtCapacity)
    {
        // Full is checked before Warning: with capacity 1000 and warning 900, 1000 queued is Full,
        // 950 is Warning and 899 is Ok.
        if (itemsInQueue >= (ulong)capacity) return BufferState.Full;
        if (itemsInQueue < (ulong)warningAtCapacity) return BufferState.Ok;
        return BufferState.Warning;
    }

    private static ulong CalculateItemsInQueue(ulong itemsAdded, ulong itemsTransferred, ulong itemsDropped)
    {
        // Clamps to zero instead of letting the unsigned subtraction wrap.
        var others = itemsTransferred + itemsDropped;
        if (others > itemsAdded) return 0;
        return itemsAdded - others;
    }

    private async Task WaitForAddingNewItemAsync(StreamItem item, ulong itemId, CancellationToken token)
    {
        // Items without a valid id get the sequence number their add took.
        if (!item.StreamItemId.IdValid)
            await _streamChannel.Writer
                .WriteAsync(new StreamItem(new StreamItemId(itemId), item.ItemType, item.Item), token)
                .ConfigureAwait(false);
        else
            await _streamChannel.Writer.WriteAsync(item, token).ConfigureAwait(false);

        _logger.LogTrace("{StreamName}-> Added Item to Queue. Item: {@Item}", StreamName, item);
        // Counters and the last added item change only after the write completes; LastAddedItem
        // keeps the item as it was passed in, not the copy with the assigned id.
        Interlocked.Increment(ref _itemsAdded);
        Interlocked.Increment(ref _itemsAddedPerSecond);
        Interlocked.Exchange(ref _lastAddedItem, item);
    }
}
