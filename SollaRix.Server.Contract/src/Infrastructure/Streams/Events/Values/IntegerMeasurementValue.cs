/*
 * Holds one integer measurement reading, set directly or parsed from text with the invariant
 * culture, and formats it back as a left-aligned text of at least six characters. The attribute
 * routes Json.NET serialization through JsonMeasurementValueConverter.
 */
using System.Globalization;
using Newtonsoft.Json;

namespace SollaRix.Server.Contract.Infrastructure.Streams.Events.Values
{
    [JsonConverter(typeof(JsonMeasurementValueConverter))]
    public class IntegerMeasurementValue : ITypedMeasurementValue<int>, IMeasurementValue
    {
        public IntegerMeasurementValue(int value)
        {
            Value = value;
        }

        public IntegerMeasurementValue(string value)
        {
            AddValue(value);
        }

        public MeasurementValueType ValueType => MeasurementValueType.Integer;

        public static int MaxWidth => 6;

        public static CultureInfo CultureInfo => CultureInfo.InvariantCulture;

        public int Value { get; set; }

        public void AddValue(string value)
        {
            // A failed parse leaves val at 0, so null, "", "3.5" or an overflowing "99999999999"
            // all set Value to 0 without throwing. NumberStyles.Integer accepts a sign and
            // surrounding spaces, so " -12 " gives -12. Each call overwrites Value.
            int.TryParse(value, NumberStyles.Integer, CultureInfo, out var val);
            Value = val;
        }

        public override string ToString()
        {
            var value = Value.ToString(CultureInfo);
            // Padded to six characters, so 42 becomes "42    "; a wider number such as -1234567 is
            // returned whole, as DecimalMeasurementValue keeps a wide integer part.
            if (value.Length > MaxWidth) return value;
            return value.PadRight(MaxWidth);
        }
    }
}
