/*
 * Declares a named, capacity-limited stream of StreamItem values with a mode for when it is full,
 * a state that can be read directly or observed, and an acknowledgement of the item being sent.
 */
namespace RenneTra.Server;

using RenneTra.Shared.Data;
using System.Reactive.Linq;
using RenneTra.Shared.Data.Request;

public interface IStream : IDisposable
{
    string StreamName { get; }

    int Capacity { get; }

    StreamFullMode FullMode { get; }

    StreamItem? TransferringItem { get; }

    CurrentStreamState LastState { get; }

    IObservable<CurrentStreamState> State { get; }

    ValueTask AddItemAsync(StreamItem item, CancellationToken token = default);

    ValueTask<bool> WaitToReadStreamItemAsync(CancellationToken token = default);
    ValueTask<StreamItem> ReadStreamItemAsync(CancellationToken token = default);

    ValueTask AcknowledgeSendingItemAsync(AcknowledgeRequest request);
}
