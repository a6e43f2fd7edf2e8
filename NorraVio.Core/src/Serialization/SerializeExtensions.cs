using System.Text.Json;

namespace NorraVio.Core.Serialization;

public static class SerializeExtensions
{
    /// <summary>
    /// Serializes by the static type T; pass object as T to include the members of the runtime
    /// type.
    /// </summary>
    public static string Serialize<T>(this T value) => JsonSerializer.Serialize(value, DefaultJsonSettings.JsonOptions);

    public static T? Deserialize<T>(this string json) => JsonSerializer.Deserialize<T>(json, DefaultJsonSettings.JsonOptions);

    public static object? Deserialize(this string json, Type type) => JsonSerializer.Deserialize(json, type, DefaultJsonSettings.JsonOptions);
}
