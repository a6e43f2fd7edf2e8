namespace SollaRix.Server.Utils.Common.Extensions;

public static class EnumerableExtensions
{
    public static void ForEachDo<T>(this IEnumerable<T> source, Action<T> action)
    {
        foreach (var item in source)
            action(item);
    }

    /// <summary>
    /// The sequence with the item added at its end, unless the item is null.
    /// </summary>
    public static IEnumerable<T> AppendIfNotNull<T>(this IEnumerable<T> source, T? item)
    {
        return item is null ? source : source.Append(item);
    }

    /// <summary>
    /// Removes the items that match and returns them.
    /// </summary>
    public static List<T> RemoveWhere<T>(this List<T> list, Predicate<T> predicate)
    {
        var removed = list.FindAll(predicate);
        list.RemoveAll(predicate);
        return removed;
    }
}
