/*
 * Wraps System.Text.Json with the shared settings from JsonOptionsProvider, so serialization,
 * deserialization and cloning agree on naming, converters and number handling.
 */
using System;
using System.Text.Json;

namespace SollaRix.Server.Utils.Common.Json;

public static class JsonExtensions
{
    public static T CloneUsingJson<T>(this T source)
    {
        // Cloning round-trips through JSON text, so only members the serializer both writes and
        // reads survive. The cast to object makes the runtime type, not T, drive what gets
        // written.
        var json = ((object?)source).SerializeWithApplicationOptions();
        return json.DeserializeWithApplicationOptions<T>()!;
    }

    public static string SerializeObjectWithApplicationOptions(this object data)
    {
        return JsonSerializer.Serialize(data, JsonOptionsProvider.Options);
    }
    public static string SerializeWithApplicationOptions<T>(this T data)
    {
        return JsonSerializer.Serialize(data, JsonOptionsProvider.Options);
    }

    /// <summary>
    /// Pretty builds a fresh options copy on each call.
    /// </summary>
    public static string SerializeWithPrettyOptions<T>(this T data)
    {
        return JsonSerializer.Serialize(data, JsonOptionsProvider.Pretty);
    }

    public static T DeserializeWithApplicationOptions<T>(this string json)
    {
        // The null-forgiving operator only quiets the compiler, and a JSON literal null still
        // comes back as null.
        return JsonSerializer.Deserialize<T>(json, JsonOptionsProvider.Options)!;
    }
    
    public static object? DeserializeWithApplicationOptions(this string json, Type type)
    {
        return JsonSerializer.Deserialize(json, type, JsonOptionsProvider.Options)!;
    }
}
