/*
 * Text measurement value; AddValue replaces the text rather than appending to it, and ToString
 * returns it as is, so the result may be null.
 */
using Newtonsoft.Json;

namespace SollaRix.Server.Contract.Infrastructure.Streams.Events.Values;

[JsonConverter(typeof(JsonMeasurementValueConverter))]
public class StringMeasurementValue : ITypedMeasurementValue<string>
{
    public StringMeasurementValue(string value)
    {
        Value = value;
    }

    public string Value { get; set; }

    public void AddValue(string value)
    {
        Value = value;
    }

    public MeasurementValueType ValueType => MeasurementValueType.Text;

    public override string ToString()
    {
        return Value;
    }
}
