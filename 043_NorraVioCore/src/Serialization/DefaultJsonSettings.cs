using System.Text.Json;
using System.Text.Json.Serialization;

namespace NorraVio.Core.Serialization;

/// <summary>
/// The JSON options the daemon uses for its own payloads: web naming, case-insensitive reading and
/// enums as text.
/// </summary>
public static class DefaultJsonSettings
{
    public static JsonSerializerOptions JsonOptions { get; } = new(JsonSerializerDefaults.Web)
    {
        Converters = { new JsonStringEnumConverter() },
    };
}
