using MessagePack;

namespace SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk.Values;

/// <summary>
/// One value of a series point (X, Y or an attribute). The union keys let MessagePack restore the
/// concrete value type; existing keys must never be renumbered.
/// </summary>
[Union(0, typeof(DoubleSeriesDataValue))]
[Union(1, typeof(IntegerSeriesDataValue))]
[Union(2, typeof(MappedStringSeriesDataValue))]
[Union(3, typeof(TimeSpanSeriesDataValue))]
public interface ISeriesDataValue
{
}
