/*
 * One chunk of a measurement series: the identifiers, this chunk's number and the last chunk
 * number, the chunk size, the value types of X and Y, and the points themselves.
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Infrastructure.Streams.Events;

namespace SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk;

public class SeriesChunk
{
    public Guid SeriesId { get; set; }
    public Guid MeasurementId { get; set; }
    public int ChunkNumber { get; set; }
    public int LastChunkNumber { get; set; }
    public int ChunkSize { get; set; }
    public MeasurementValueType XValueType { get; set; }
    public MeasurementValueType YValueType { get; set; }
    public IList<SeriesData> Points { get; set; }
}
