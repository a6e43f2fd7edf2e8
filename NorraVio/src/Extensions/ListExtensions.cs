/*
 * Turns every list item into its string in order, mapping null items to empty strings.
 */
using System.Collections.Generic;
using System.Linq;

namespace NorraVio.Extensions
{
    public static class ListExtensions
    {
        public static string[] ToStringArray<T>(this IList<T> list)
        {
            return list.Select(item => item?.ToString() ?? string.Empty).ToArray();
        }
    }
}
