/*
 * Decimal measurement value with text parsing and a fixed-width display form. Parsing uses
 * invariant culture and any number style; text that fails to parse leaves Value at zero.
 */
using System.Globalization;
using Newtonsoft.Json;

namespace SollaRix.Server.Contract.Infrastructure.Streams.Events.Values;

[JsonConverter(typeof(JsonMeasurementValueConverter))]
public class DecimalMeasurementValue : ITypedMeasurementValue<decimal>
{
    public DecimalMeasurementValue(decimal value)
    {
        Value = value;
    }

    public DecimalMeasurementValue(string value)
    {
        AddValue(value);
    }

    public static int MaxWidth => 9;

    public decimal Value { get; set; }

    public void AddValue(string value)
    {
        decimal.TryParse(value, NumberStyles.Any, CultureInfo, out var result);
        Value = result;
    }

    public static CultureInfo CultureInfo => CultureInfo.InvariantCulture;

    public MeasurementValueType ValueType => MeasurementValueType.Decimal;

    /// <summary>
    /// A rounded integer part longer than nine characters prints as that integer. Otherwise the
    /// value is given six decimals, cut to nine characters, stripped of a trailing point and
    /// padded. For example, 12345678.9 becomes "12345678.", then "12345678 ".
    /// </summary>
    public override string ToString()
    {
        var converted = Convert.ToInt64(Value);

        if (converted.ToString(CultureInfo).Length > MaxWidth) return converted.ToString(CultureInfo);

        var s = Value.ToString("#0.000000", CultureInfo);
        s = s.Length > MaxWidth ? s[..MaxWidth] : s;
        return s.TrimEnd('.').PadRight(MaxWidth);
    }
}
