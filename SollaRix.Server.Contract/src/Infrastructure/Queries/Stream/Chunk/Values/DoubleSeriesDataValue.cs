/*
 * Series value wrapping a double, serialized by MessagePack at key 0.
 */
using MessagePack;

namespace SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk.Values;

public class DoubleSeriesDataValue : ISeriesDataValue
{
    [Key(0)]
    public double Value { get; set; }
}
