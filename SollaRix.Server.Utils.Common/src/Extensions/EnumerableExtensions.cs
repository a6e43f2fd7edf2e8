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

    /// <summary>
    /// The position of the first item that matches, or -1 when none does.
    /// </summary>
    public static int FindIndexOf<T>(this IEnumerable<T> source, Func<T, bool> predicate)
    {
        var index = 0;
        foreach (var item in source)
        {
            if (predicate(item))
                return index;
            index++;
        }
        return -1;
    }

    /// <summary>
    /// A hash code over the items in their order; 0 for a null sequence.
    /// </summary>
    public static int SafeSequenceGetHashCode<T>(this IEnumerable<T>? source)
    {
        if (source is null)
            return 0;
        var hash = new HashCode();
        foreach (var item in source)
            hash.Add(item);
        return hash.ToHashCode();
    }
}
