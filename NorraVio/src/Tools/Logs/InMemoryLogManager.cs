/*
 * Keeps one bounded sink per name, and the first request for a name fixes that sink's capacity.
 */
using System.Collections.Concurrent;
using Serilog.Core;

namespace NorraVio.Tools.Logs;

public class InMemoryLogManager
{
    private ConcurrentDictionary<string, CircularBufferSink> _sinks = new();

    public CircularBufferSink GetSink(string name, int capacity = 1000)
    {
        // A new sink is built on every call, but only the first one stored for a name is kept, so
        // later capacity arguments have no effect.
        return _sinks.GetOrAdd(name, new CircularBufferSink(capacity));
    }

    public string[] GetTags()
    {
        return _sinks.Keys.ToArray();
    }
}
