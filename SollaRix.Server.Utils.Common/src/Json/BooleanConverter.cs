/*
 * Plugs into System.Text.Json as a bool converter: Read switches on the token type, and Write
 * hands the value to the writer.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SollaRix.Server.Utils.Common.Json;

/// <summary>
/// Reads booleans also from strings ("true"/"false", any case) and numbers (0 is false); writes
/// plain JSON booleans.
/// </summary>
public class BooleanConverter : JsonConverter<bool>
{
    public override bool Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            case JsonTokenType.True:
                return true;
            case JsonTokenType.False:
                return false;
            case JsonTokenType.Number:
                // Any nonzero number is true, e.g. 2 or -0.5; 0 and 0.0 are false.
                return reader.GetDouble() != 0;
            case JsonTokenType.String:
                var text = reader.GetString();
                if (bool.TryParse(text, out var value))
                    return value;
                // A string that is not "true" or "false" is tried as an invariant-culture number,
                // so "1" is true and "0" is false; any other text throws.
                if (double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var number))
                    return number != 0;
                throw new JsonException($"'{text}' is not a boolean");
            // Other tokens, such as objects or arrays, throw a JsonException that names the token
            // type.
            default:
                throw new JsonException($"Unexpected token {reader.TokenType} for a boolean");
        }
    }

    public override void Write(Utf8JsonWriter writer, bool value, JsonSerializerOptions options)
    {
        writer.WriteBooleanValue(value);
    }
}
