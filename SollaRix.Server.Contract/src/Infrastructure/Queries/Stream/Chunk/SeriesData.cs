/*
 * One series point with X and Y values, its time offset and extra attribute values; MessagePack
 * Key attributes fix the serialized positions 0 to 3.
 */
using MessagePack;
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk.Values;

namespace SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk;

public class SeriesData
{
    [Key(0)]
    public ISeriesDataValue X { get; set; }
    [Key(1)]
    public ISeriesDataValue Y { get; set; }
    [Key(2)]
    public TimeSpan PointInTime { get; set; }
    [Key(3)]
    public List<ISeriesDataValue> Attributes { get; set; }
}
