/*
 * Turns one measurement record, whose Values are read by position, into a plot point made of X, Y,
 * a point in time and a list of attribute values. A caller first sets the position and value type
 * of each field and fills the string-to-integer tables. GetDataPoint then picks a helper by the X
 * type, and that helper switches on the Y type, so all sixteen X/Y type pairs are covered. Text
 * values become the integers found in the tables, decimals become doubles, and integers and
 * timespans keep their values. Every pair reads the point in time from PitIndex and ends with a
 * GetAttributes call.
 */
using SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk;
using SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk.Values;
using SollaRix.Server.Contract.Infrastructure.Streams;
using SollaRix.Server.Contract.Infrastructure.Streams.Events;
using SollaRix.Server.Contract.Infrastructure.Streams.Events.Values;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.SeriesExecution;

/// <summary>
/// GetDataPoint and its helpers only read these properties and never change them, so one configured
/// instance can convert any number of records.
/// </summary>
public class MeasurementFieldIndex
{
    public Guid MeasurementId { get; set; }

    /// <summary>
    /// Position within MeasurementValueList.Values that holds the X value. The element there must
    /// be of the class matching XValueType; otherwise the as-cast yields null and the following
    /// !.Value throws NullReferenceException.
    /// </summary>
    public int XIndex { get; set; }
    public MeasurementValueType XValueType { get; set; }

    /// <summary>
    /// Same rule as XIndex, applied to the Y value and YValueType.
    /// </summary>
    public int YIndex { get; set; }
    public MeasurementValueType YValueType { get; set; }

    /// <summary>
    /// Position of the point-in-time value. Every X/Y combination reads it as a
    /// TimespanMeasurementValue, so a non-timespan element there makes every conversion fail.
    /// </summary>
    public int PitIndex { get; set; }

    /// <summary>
    /// Each tuple gives an attribute's value type, its position in Values and a string table that
    /// is used only for Text attributes. The property starts as null and must be assigned before
    /// GetDataPoint runs, because GetAttributes enumerates it on every call.
    /// </summary>
    public IList<Tuple<MeasurementValueType, int, IDictionary<string, int>>> AttributeTypesAndIndexes { get; set; } =
        null!;

    /// <summary>
    /// Consulted only when XValueType is Text; YStringIntegerMapping plays the same part for Y when
    /// YValueType is Text.
    /// </summary>
    public Dictionary<string, int> XStringIntegerMapping { get; set; } = new();
    public Dictionary<string, int> YStringIntegerMapping { get; set; } = new();

    /// <summary>
    /// Returns the integer registered for key, or 0 when the key is absent. With the table
    /// {"low":1,"high":2}, "high" gives 2 and "mid" gives 0, so a caller cannot tell an unknown
    /// string from one mapped to 0.
    /// </summary>
    private int GetMapping(IDictionary<string, int> source, string key)
    {
        if (!source.TryGetValue(key, out var result))
            return 0;

        return result;
    }

    /// <summary>
    /// Builds one value per entry of AttributeTypesAndIndexes, in the same order, converting each
    /// value the same way X and Y are converted. An empty list gives an empty result.
    /// </summary>
    private List<ISeriesDataValue> GetAttributes(MeasurementValueList @event)
    {
        var seriesDataValues = new List<ISeriesDataValue>();

        foreach (var (type, index, mapping) in AttributeTypesAndIndexes)
            switch (type)
            {
                case MeasurementValueType.Decimal:
                    seriesDataValues.Add(new DoubleSeriesDataValue
                        { Value = Convert.ToDouble((@event.Values[index] as DecimalMeasurementValue)!.Value) });
                    break;
                case MeasurementValueType.Integer:
                    seriesDataValues.Add(new IntegerSeriesDataValue
                        { Value = (@event.Values[index] as IntegerMeasurementValue)!.Value });
                    break;
                case MeasurementValueType.Text:
                    seriesDataValues.Add(new MappedStringSeriesDataValue
                        { Value = GetMapping(mapping, (@event.Values[index] as StringMeasurementValue)!.Value) });
                    break;
                case MeasurementValueType.Timespan:
                    seriesDataValues.Add(new TimeSpanSeriesDataValue
                        { Value = (@event.Values[index] as TimespanMeasurementValue)!.Value });
                    break;
                default:
                    // An attribute type outside the four cases throws, and the values already
                    // collected for this record are discarded.
                    throw new ArgumentOutOfRangeException(nameof(@event));
            }

        return seriesDataValues;
    }

    /// <summary>
    /// Dispatches on XValueType only; each helper then handles YValueType. For X Text and Y
    /// Decimal, the call goes to TextXValue and its Decimal branch, giving a mapped integer X and a
    /// double Y. Any type outside the four cases throws ArgumentOutOfRangeException that names the
    /// event parameter.
    /// </summary>
    public SeriesData GetDataPoint(MeasurementValueList @event)
    {
        SeriesData seriesData;
        switch (XValueType)
        {
            case MeasurementValueType.Decimal:
                seriesData = DecimalXValue(@event);
                break;
            case MeasurementValueType.Text:
                seriesData = TextXValue(@event);
                break;
            case MeasurementValueType.Timespan:
                seriesData = TimeSpanXValue(@event);
                break;
            case MeasurementValueType.Integer:
                seriesData = IntegerXValue(@event);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(@event));
        }

        return seriesData;
    }

    /// <summary>
    /// Produces an integer X paired with whichever Y type is configured. Each branch builds the
    /// complete SeriesData, including its own GetAttributes call.
    /// </summary>
    private SeriesData IntegerXValue(MeasurementValueList @event)
    {
        var x = (@event.Values[XIndex] as IntegerMeasurementValue)!.Value;
        SeriesData seriesData;
        switch (YValueType)
        {
            case MeasurementValueType.Decimal:
                seriesData = new SeriesData
                {
                    X = new IntegerSeriesDataValue { Value = (@event.Values[XIndex] as IntegerMeasurementValue)!.Value },
                    Y = new DoubleSeriesDataValue
                        { Value = Convert.ToDouble((@event.Values[YIndex] as DecimalMeasurementValue)!.Value) },
                    PointInTime = (@event.Values[PitIndex] as TimespanMeasurementValue)!.Value,
                    Attributes = GetAttributes(@event)
                };
                break;
            case MeasurementValueType.Text:
                // Y text is replaced by its number in YStringIntegerMapping, or by 0 when the text
                // is not mapped.
                seriesData = new SeriesData
                {
                    X = new IntegerSeriesDataValue { Value = (@event.Values[XIndex] as IntegerMeasurementValue)!.Value },
                    Y = new MappedStringSeriesDataValue
                        { Value = GetMapping(YStringIntegerMapping, (@event.Values[YIndex] as StringMeasurementValue)?.Value!) },
                    PointInTime = (@event.Values[PitIndex] as TimespanMeasurementValue)!.Value,
                    Attributes = GetAttributes(@event)
                };
                break;
            case MeasurementValueType.Timespan:
                seriesData = new SeriesData
                {
                    X = new IntegerSeriesDataValue { Value = (@event.Values[XIndex] as IntegerMeasurementValue)!.Value },
                    Y = new TimeSpanSeriesDataValue { Value = (@event.Values[YIndex] as TimespanMeasurementValue)!.Value },
                    PointInTime = (@event.Values[PitIndex] as TimespanMeasurementValue)!.Value,
                    Attributes = GetAttributes(@event)
                };
                break;
            case MeasurementValueType.Integer:
                seriesData = new SeriesData
                {
                    X = new IntegerSeriesDataValue { Value = (@event.Values[XIndex] as IntegerMeasurementValue)!.Value },
                    Y = new IntegerSeriesDataValue
                        { Value = Convert.ToInt32((@event.Values[YIndex] as IntegerMeasurementValue)!.Value) },
                    PointInTime = (@event.Values[PitIndex] as TimespanMeasurementValue)!.Value,
                    Attributes = GetAttributes(@event)
                };
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(@event));
        }

        return seriesData;
    }

    /// <summary>
    /// Same layout as IntegerXValue, except that X is read as a TimespanMeasurementValue and kept
    /// as a TimeSpan.
    /// </summary>
    private SeriesData TimeSpanXValue(MeasurementValueList @event)
    {
        SeriesData seriesData;
        switch (YValueType)
        {
            case MeasurementValueType.Decimal:
                seriesData = new SeriesData
                {
                    X = new TimeSpanSeriesDataValue { Value = (@event.Values[XIndex] as TimespanMeasurementValue)!.Value },
                    Y = new DoubleSeriesDataValue
                        { Value = Convert.ToDouble((@event.Values[YIndex] as DecimalMeasurementValue)!.Value) },
                    PointInTime = (@event.Values[PitIndex] as TimespanMeasurementValue)!.Value,
                    Attributes = GetAttributes(@event)
                };
                break;
            case MeasurementValueType.Text:
                seriesData = new SeriesData
                {
                    X = new TimeSpanSeriesDataValue { Value = (@event.Values[XIndex] as TimespanMeasurementValue)!.Value },
                    Y = new MappedStringSeriesDataValue
                        { Value = GetMapping(YStringIntegerMapping, (@event.Values[YIndex] as StringMeasurementValue)!.Value) },
                    PointInTime = (@event.Values[PitIndex] as TimespanMeasurementValue)!.Value,
                    Attributes = GetAttributes(@event)
                };
                break;
            case MeasurementValueType.Timespan:
                seriesData = new SeriesData
                {
                    X = new TimeSpanSeriesDataValue { Value = (@event.Values[XIndex] as TimespanMeasurementValue)!.Value },
                    Y = new TimeSpanSeriesDataValue { Value = (@event.Values[YIndex] as TimespanMeasurementValue)!.Value },
                    PointInTime = (@event.Values[PitIndex] as TimespanMeasurementValue)!.Value,
                    Attributes = GetAttributes(@event)
                };
                break;
            case MeasurementValueType.Integer:
                seriesData = new SeriesData
                {
                    X = new TimeSpanSeriesDataValue { Value = (@event.Values[XIndex] as TimespanMeasurementValue)!.Value },
                    Y = new IntegerSeriesDataValue
                        { Value = Convert.ToInt32((@event.Values[YIndex] as IntegerMeasurementValue)!.Value) },
                    PointInTime = (@event.Values[PitIndex] as TimespanMeasurementValue)!.Value,
                    Attributes = GetAttributes(@event)
                };
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(@event));
        }

        return seriesData;
    }

    /// <summary>
    /// X text is looked up in XStringIntegerMapping for every Y type: with {"a":1}, an X of "a"
    /// plots at 1 and an X of "b" plots at 0.
    /// </summary>
    private SeriesData TextXValue(MeasurementValueList @event)
    {
        SeriesData seriesData;
        switch (YValueType)
        {
            case MeasurementValueType.Decimal:
                seriesData = new SeriesData
                {
                    X = new MappedStringSeriesDataValue { Value = GetMapping(XStringIntegerMapping, (@event.Values[XIndex] as StringMeasurementValue)!.Value) },
                    Y = new DoubleSeriesDataValue
                        { Value = Convert.ToDouble((@event.Values[YIndex] as DecimalMeasurementValue)!.Value) },
                    PointInTime = (@event.Values[PitIndex] as TimespanMeasurementValue)!.Value,
                    Attributes = GetAttributes(@event)
                };
                break;
            case MeasurementValueType.Text:
                seriesData = new SeriesData
                {
                    X = new MappedStringSeriesDataValue { Value = GetMapping(XStringIntegerMapping, (@event.Values[XIndex] as StringMeasurementValue)!.Value) },
                    Y = new MappedStringSeriesDataValue
                        { Value = GetMapping(YStringIntegerMapping, (@event.Values[YIndex] as StringMeasurementValue)!.Value) },
                    PointInTime = (@event.Values[PitIndex] as TimespanMeasurementValue)!.Value,
                    Attributes = GetAttributes(@event)
                };
                break;
            case MeasurementValueType.Timespan:
                seriesData = new SeriesData
                {
                    X = new MappedStringSeriesDataValue { Value = GetMapping(XStringIntegerMapping, (@event.Values[XIndex] as StringMeasurementValue)!.Value) },
                    Y = new TimeSpanSeriesDataValue { Value = (@event.Values[YIndex] as TimespanMeasurementValue)!.Value },
                    PointInTime = (@event.Values[PitIndex] as TimespanMeasurementValue)!.Value,
                    Attributes = GetAttributes(@event)
                };
                break;
            case MeasurementValueType.Integer:
                seriesData = new SeriesData
                {
                    X = new MappedStringSeriesDataValue { Value = GetMapping(XStringIntegerMapping, (@event.Values[XIndex] as StringMeasurementValue)!.Value) },
                    Y = new IntegerSeriesDataValue
                        { Value = Convert.ToInt32((@event.Values[YIndex] as IntegerMeasurementValue)!.Value) },
                    PointInTime = (@event.Values[PitIndex] as TimespanMeasurementValue)!.Value,
                    Attributes = GetAttributes(@event)
                };
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(@event));
        }

        return seriesData;
    }

    /// <summary>
    /// Same layout, with X read as a decimal and converted to double. For X 2.5m and an Integer Y
    /// of 7, the resulting point is X 2.5, Y 7.
    /// </summary>
    private SeriesData DecimalXValue(MeasurementValueList @event)
    {
        SeriesData seriesData;
        switch (YValueType)
        {
            case MeasurementValueType.Decimal:
                seriesData = new SeriesData
                {
                    X = new DoubleSeriesDataValue
                        { Value = Convert.ToDouble((@event.Values[XIndex] as DecimalMeasurementValue)!.Value) },
                    Y = new DoubleSeriesDataValue
                        { Value = Convert.ToDouble((@event.Values[YIndex] as DecimalMeasurementValue)!.Value) },
                    PointInTime = (@event.Values[PitIndex] as TimespanMeasurementValue)!.Value,
                    Attributes = GetAttributes(@event)
                };
                break;
            case MeasurementValueType.Text:
                seriesData = new SeriesData
                {
                    X = new DoubleSeriesDataValue
                        { Value = Convert.ToDouble((@event.Values[XIndex] as DecimalMeasurementValue)!.Value) },
                    Y = new MappedStringSeriesDataValue
                        { Value = GetMapping(YStringIntegerMapping, (@event.Values[YIndex] as StringMeasurementValue)!.Value) },
                    PointInTime = (@event.Values[PitIndex] as TimespanMeasurementValue)!.Value,
                    Attributes = GetAttributes(@event)
                };
                break;
            case MeasurementValueType.Timespan:
                seriesData = new SeriesData
                {
                    X = new DoubleSeriesDataValue
                        { Value = Convert.ToDouble((@event.Values[XIndex] as DecimalMeasurementValue)!.Value) },
                    Y = new TimeSpanSeriesDataValue { Value = (@event.Values[YIndex] as TimespanMeasurementValue)!.Value },
                    PointInTime = (@event.Values[PitIndex] as TimespanMeasurementValue)!.Value,
                    Attributes = GetAttributes(@event)
                };
                break;
            case MeasurementValueType.Integer:
                seriesData = new SeriesData
                {
                    X = new DoubleSeriesDataValue
                        { Value = Convert.ToDouble((@event.Values[XIndex] as DecimalMeasurementValue)!.Value) },
                    Y = new IntegerSeriesDataValue { Value = (@event.Values[YIndex] as IntegerMeasurementValue)!.Value },
                    PointInTime = (@event.Values[PitIndex] as TimespanMeasurementValue)!.Value,
                    Attributes = GetAttributes(@event)
                };
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(@event));
        }

        return seriesData;
    }
}
