/*
 * Writes a string-keyed dictionary as a MessagePack map and reads one back. Before writing, each
 * value goes through SanitizeValue, which turns JsonElement values, including those nested in
 * dictionaries and lists, into plain .NET values that the serializer can handle. Reading takes the
 * map header count, then reads a string key and an object value for each entry.
 */
using System.Text.Json;
using MessagePack;
using MessagePack.Formatters;

namespace SollaRix.Server.Utils.Common.MessagePack;

public class SafeDictionaryFormatter : IMessagePackFormatter<Dictionary<string, object?>>
{
    public void Serialize(ref global::MessagePack.MessagePackWriter writer, Dictionary<string, object?> value, global::MessagePack.MessagePackSerializerOptions options)
    {
        writer.WriteMapHeader(value.Count);

        foreach (var entry in value)
        {
            writer.Write(entry.Key);

            // Handle potential JsonElement instances
            var sanitized = SanitizeValue(entry.Value);
            // Passing the runtime type lets MessagePack pick the formatter for the actual value; a
            // null value falls back to typeof(object).
            MessagePackSerializer.Serialize(sanitized?.GetType() ?? typeof(object), ref writer, sanitized, options);
        }
    }

    public Dictionary<string, object?> Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
    {
        var length = reader.ReadMapHeader();
        var result = new Dictionary<string, object?>(length);

        for (var i = 0; i < length; i++)
        {
            var key = reader.ReadString();
            // The value is read before the key is checked, so the reader stays aligned even when
            // an entry with a nil key is dropped.
            var value = MessagePackSerializer.Deserialize<object?>(ref reader, options);
            if (key != null)
            {
                // If the stream holds duplicate keys, the later entry overwrites the earlier one.
                result[key] = value;
            }
        }
        return result;
    }

    /// <summary>
    /// Recurses through nested dictionaries and object sequences. JSON numbers become long when
    /// they fit (3 gives 3L) and double otherwise (2.5 gives 2.5). Undefined kinds map to null.
    /// </summary>
    private static object? SanitizeValue(object? value)
    {
        return value switch
        {
            // Explicit JsonElement to object conversion
            JsonElement jsonElement   => ConvertJsonElementCore(jsonElement),

            // Recursively sanitize nested structures
            Dictionary<string, object?> dict => dict.ToDictionary(
                kvp => kvp.Key, 
                kvp => SanitizeValue(kvp.Value)),

            IEnumerable<object?> enumerable => enumerable.Select(SanitizeValue)
                .ToList(),

            _ => value
        };

        // Explicit conversion of JsonElement to .NET objects
        static object? ConvertJsonElementCore(JsonElement element) => element.ValueKind switch
        {
            JsonValueKind.Object => element.EnumerateObject()
                .ToDictionary(prop => prop.Name, prop => ConvertJsonElementCore(prop.Value)),
            
            JsonValueKind.Array => element.EnumerateArray().Select(ConvertJsonElementCore)
                .ToList(),
            
            JsonValueKind.String => element.GetString(),
            
            JsonValueKind.Number => element.TryGetInt64(out var l) ? (object)l : element.GetDouble(),
            
            JsonValueKind.True => true,
            
            JsonValueKind.False => false,
            
            JsonValueKind.Null => null,
            
            _ => null
        };
    }
}
