/*
 * Serializes the four measurement value kinds to a compact JSON object, with the value under "V"
 * and its MeasurementValueType under "T". It reads such objects back into the matching class.
 * ReadJson chooses the class from "T" alone, so the type codes written here must be the ones read
 * back.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SollaRix.Server.Contract.Infrastructure.Streams.Events.Values;

public class JsonMeasurementValueConverter : JsonConverter<IMeasurementValue>
{
    public override void WriteJson(JsonWriter writer, IMeasurementValue? value, JsonSerializer? serializer)
    {
        writer.WriteStartObject();
        // Any other IMeasurementValue, or null, falls through and is written as an empty object,
        // which ReadJson later rejects because "T" is missing.
        switch (value)
        {
            case IntegerMeasurementValue integerMeasureValue:
                writer.WritePropertyName("V");
                writer.WriteValue(integerMeasureValue.Value);
                writer.WritePropertyName("T");
                writer.WriteValue(MeasurementValueType.Integer);
                break;
            case DecimalMeasurementValue decimalMeasurementValue:
                writer.WritePropertyName("V");
                writer.WriteValue(decimalMeasurementValue.Value);
                writer.WritePropertyName("T");
                writer.WriteValue(MeasurementValueType.Decimal);
                break;
            case StringMeasurementValue stringMeasurementValue:
                writer.WritePropertyName("V");
                // Text is trimmed on write, so surrounding whitespace does not survive a round
                // trip; a null string is written as JSON null.
                writer.WriteValue(stringMeasurementValue.Value?.Trim());
                writer.WritePropertyName("T");
                writer.WriteValue(MeasurementValueType.Text);
                break;
            case TimespanMeasurementValue timespanMeasurementValue:
                writer.WritePropertyName("V");
                writer.WriteValue(timespanMeasurementValue.Value);
                writer.WritePropertyName("T");
                writer.WriteValue(MeasurementValueType.Timespan);
                break;
        }

        writer.WriteEndObject();
    }

    public override IMeasurementValue? ReadJson(JsonReader reader, Type objectType, IMeasurementValue existingValue,
        bool hasExistingValue,
        JsonSerializer serializer)
    {
        try
        {
            // A JSON null yields a null value rather than an object.
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            var jo = JObject.Load(reader);
            // "T" is read as an integer and cast to the enum; a missing "T" or "V" throws
            // InvalidOperationException.
            var valueType = (MeasurementValueType)(jo["T"] ?? throw new InvalidOperationException()).Value<int>();
            switch (valueType)
            {
                case MeasurementValueType.Text:
                    return new StringMeasurementValue((jo["V"] ?? throw new InvalidOperationException()).Value<string>());
                case MeasurementValueType.Timespan:
                {
                    var timeSpan = (jo["V"] ?? throw new InvalidOperationException()).Value<string>();
                    // A timespan that TimeSpan.TryParse rejects is kept as a
                    // StringMeasurementValue holding the original text instead of failing.
                    return TimeSpan.TryParse(timeSpan, out var result)
                        ? new TimespanMeasurementValue(result)
                        : new StringMeasurementValue((jo["V"] ?? throw new InvalidOperationException()).Value<string>());
                }
                case MeasurementValueType.Decimal:
                    return new DecimalMeasurementValue((jo["V"] ?? throw new InvalidOperationException()).Value<decimal>());
                case MeasurementValueType.Integer:
                    return new IntegerMeasurementValue((jo["V"] ?? throw new InvalidOperationException()).Value<int>());
                default:
                    // Type codes outside the four handled kinds throw.
                    throw new ArgumentOutOfRangeException();
            }
        }
        catch (Exception e)
        {
            // Every failure is written to the console and then rethrown unchanged to the
            // serializer.
            Console.WriteLine(e);
            throw;
        }
    }
}
