/*
 * Declares a registry of streams looked up by name, with observables for the states of all streams
 * and for the names of streams as they are added.
 */
namespace RenneTra.Server;

using System.Collections.Generic;

public interface IStreamCollector : IDisposable
{
    public IReadOnlyList<string> RegisteredStreams { get; }

    public bool StreamExists(string streamName);

    public IStream GetStream(string streamName);

    public IObservable<IList<CurrentStreamState>> State { get; }

    public IObservable<string> StreamsAdded { get; }

    /// <summary>
    /// By default a new stream has 1000 slots, a warning level of 900, and waits when full.
    /// </summary>
    public IStream RegisterStream(string streamName, int capacity = 1000, int warningAtCapacity = 900,
        StreamFullMode mode = StreamFullMode.Wait);
}
