using System.Text.Json;
using Microsoft.AspNetCore.Mvc.ViewFeatures;

namespace SollaRix.Server.Extensions;

public static class TempDataExtensions
{
    /// <summary>
    /// TempData keeps only simple values, so objects are stored as JSON.
    /// </summary>
    public static void Put<T>(this ITempDataDictionary tempData, string key, T value)
    {
        tempData[key] = value is string text ? text : JsonSerializer.Serialize(value);
    }

    public static T? Get<T>(this ITempDataDictionary tempData, string key)
    {
        return tempData.TryGetValue(key, out var value) && value is string json ? JsonSerializer.Deserialize<T>(json) : default;
    }
}
