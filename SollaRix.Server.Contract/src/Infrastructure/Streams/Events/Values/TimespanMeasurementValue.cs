/*
 * Duration measurement value. The string constructor and AddValue read the text as a number of
 * seconds in invariant culture, unlike the JSON converter's TimeSpan parsing, and unparsable text
 * gives zero. ToString prints seconds with three decimals, padded to twelve characters: "1.5"
 * reads as 1.5 s and prints "1.500" plus seven spaces.
 */
using System.Globalization;
using Newtonsoft.Json;

namespace SollaRix.Server.Contract.Infrastructure.Streams.Events.Values;

[JsonConverter(typeof(JsonMeasurementValueConverter))]
public class TimespanMeasurementValue : ITypedMeasurementValue<TimeSpan>
{
    public TimespanMeasurementValue(TimeSpan value)
    {
        Value = value;
    }

    public TimespanMeasurementValue(string value)
    {
        AddValue(value);
    }

    public TimeSpan Value { get; set; }

    public void AddValue(string value)
    {
        double.TryParse(value, NumberStyles.Any, CultureInfo, out var result);
        Value = TimeSpan.FromSeconds(result);
    }

    public MeasurementValueType ValueType => MeasurementValueType.Timespan;

    public static int MaxWidth => 12;

    public static CultureInfo CultureInfo => CultureInfo.InvariantCulture;

    public override string ToString()
    {
        return Value.TotalSeconds.ToString("0.000", CultureInfo).PadRight(MaxWidth);
    }
}
