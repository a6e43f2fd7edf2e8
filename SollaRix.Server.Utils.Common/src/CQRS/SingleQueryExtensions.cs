/*
 * Wraps a value in a SingleResult and records related ids, grouped by entity name, in its
 * Connected map. Each WithConnected overload changes the result it is given and returns that same
 * instance, so calls can be chained.
 */
using SollaRix.Server.Utils.Common.Extensions;

namespace SollaRix.Server.Utils.Common.CQRS;

public static class SingleQueryExtensions
{
    /// <summary>
    /// A null item yields the shared SingleResult&lt;T&gt;.Empty rather than a new wrapper.
    /// </summary>
    public static SingleResult<T> ToSingleResult<T>(this T item)
        => item == null ? SingleResult<T>.Empty : new SingleResult<T>() { Result = item };

    public static SingleResult<T> WithConnected<T>(this SingleResult<T> result, string entity, Guid id)
    {
        // The entity's id set keeps one copy of a repeated id.
        result.Connected.TryGetValueOrCreate(entity, () => new HashSet<Guid>()).Add(id);
        return result;
    }

    public static SingleResult<T> WithConnected<T>(this SingleResult<T> result, string entity, Guid? id)
    {
        // A null id returns early, so Connected is left untouched for that entity.
        if (!id.HasValue)
            return result;

        result.Connected.TryGetValueOrCreate(entity, () => new HashSet<Guid>()).Add(id.Value);
        return result;
    }

    public static SingleResult<T> WithConnected<T>(this SingleResult<T> result, string entity, IEnumerable<Guid> ids)
    {
        result.Connected.TryGetValueOrCreate(entity, () => new HashSet<Guid>()).UnionWith(ids);
        return result;
    }

    public static SingleResult<T> WithConnected<T>(this SingleResult<T> result, string entity, IEnumerable<Guid?> ids)
    {
        // A null collection is skipped; null entries are filtered out and the rest go to the
        // IEnumerable<Guid> overload.
        if(ids != null)
            WithConnected(result, entity, ids.Where(i => i.HasValue).Select(i => i!.Value));
        return result;
    }
}
