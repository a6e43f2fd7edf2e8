using System;

namespace SollaRix.Server.Utils.Common.Extensions;

public static class ArrayExtensions
{
    public static void ForEach<T>(this T[] array, Action<T> action)
    {
        if (array == null) throw new ArgumentNullException(nameof(array));
        if (action == null) throw new ArgumentNullException(nameof(action));

        foreach (var item in array)
        {
            action(item);
        }
    }
    
    /// <summary>
    /// Find index of item by reference equality.
    /// </summary>
    public static int FindIndexByReference<T>(this T[] array, T item)
        where T : class
    {
        // Returns -1 when absent. Equals overrides are ignored, so an equal but distinct copy is
        // not found.
        return Array.FindIndex(array, x => ReferenceEquals(x, item));
    }

    /// <summary>
    /// The item at index, or defaultValue when the array is shorter.
    /// </summary>
    public static T GetByIndexOrDefault<T>(this T[] array, int index, T defaultValue)
        => index >= 0 && index < array.Length ? array[index] : defaultValue;
}
