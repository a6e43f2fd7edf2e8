/*
 * Series value wrapping an integer, serialized by MessagePack at key 0.
 */
using MessagePack;

namespace SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk.Values;

public class IntegerSeriesDataValue : ISeriesDataValue
{
    [Key(0)]
    public int Value { get; set; }
}
