using System.Collections;
using System.Collections.Concurrent;

namespace SollaRix.Server.Utils.Common.Lists;

/// <summary>
/// A thread-safe set; it can be enumerated while other threads add and remove items, and the
/// enumeration may or may not see those changes.
/// </summary>
public class ElConcurrentSet<T> : IEnumerable<T> where T : notnull
{
    private readonly ConcurrentDictionary<T, byte> _items = new();

    /// <summary>
    /// False when the item was already in the set.
    /// </summary>
    public bool Add(T item) => _items.TryAdd(item, 0);

    public bool Remove(T item) => _items.TryRemove(item, out _);

    public void Clear() => _items.Clear();

    public IEnumerator<T> GetEnumerator() => _items.Keys.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
