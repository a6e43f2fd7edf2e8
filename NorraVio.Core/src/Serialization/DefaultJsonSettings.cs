using System.Text.Json;

namespace NorraVio.Core.Serialization;

/// <summary>
/// The JSON options the daemon uses for its own payloads: camel case names, read without regard
/// to case, numbers also from strings; enums travel as their numbers.
/// </summary>
public static class DefaultJsonSettings
{
    public static JsonSerializerOptions JsonOptions { get; } = new(JsonSerializerDefaults.Web);
}
