using System.Text.Json.Serialization;

namespace SollaRix.Server.Utils.Common.Json;

/// <summary>
/// Writes enums by name; reads names (any case) or numbers.
/// </summary>
public class EnumTextConverter : JsonStringEnumConverter
{
}
