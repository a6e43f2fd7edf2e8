/*
 * Series value wrapping a time span, serialized by MessagePack at key 0.
 */
using MessagePack;
using System;

namespace SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk.Values;

public class TimeSpanSeriesDataValue : ISeriesDataValue
{
    [Key(0)]
    public TimeSpan Value { get; set; }
}
