/*
 * Holds the shared serializer settings. Pretty copies Options anew on every read, but Strict
 * copies it once when the type initialises, so a later replacement of Options does not reach
 * Strict.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SollaRix.Server.Utils.Common.Json;

public static class JsonOptionsProvider
{
    /// <summary>
    /// AllowReadingFromString lets a quoted "5" fill a numeric property.
    /// </summary>
    public static JsonSerializerOptions Options { get; set; } = new()
    {
        Converters = { new EnumTextConverter(), new BooleanConverter() },
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase, // ✅ JSON ←→ camelCase
        PropertyNameCaseInsensitive = true,
        NumberHandling = JsonNumberHandling.AllowReadingFromString,
        AllowTrailingCommas = true
            
    };
   
    public static JsonSerializerOptions Pretty => new(Options)
    {
        WriteIndented = true
    };
    
    public static JsonSerializerOptions Strict { get; } = new(Options)
    {
        PropertyNameCaseInsensitive = false
    };
}
