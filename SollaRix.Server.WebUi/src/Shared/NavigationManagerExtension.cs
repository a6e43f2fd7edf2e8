/*
 * Reads one query-string value from the current URL and converts it to int or string; any other
 * target type gets its default.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.WebUtilities;

namespace SollaRix.Server.WebUi.Shared;

public static class NavigationManagerExtension
{
    public static T? ExtractQueryStringByKey<T>(this NavigationManager navManager, string key)
    {
        var query = navManager.ToAbsoluteUri(navManager.Uri).Query;
        var queryStringCollection = QueryHelpers.ParseQuery(query);
        queryStringCollection.TryGetValue(key, out var value);

        if (typeof(T) == typeof(int))
        {
            // Missing or non-numeric values give 0: "?page=abc" and a URL with no page key both
            // return 0.
            int.TryParse(value, out var result);
            return (T)(object)result;
        }

        if (typeof(T) == typeof(string))
        {
            return (T)(object)value.ToString();
        }

        return default;
    }
}
