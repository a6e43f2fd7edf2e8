/*
 * Requests one chunk, by number, of a series within a measurement.
 */
using System;

namespace SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk;

public class SeriesQuery
{
    public int ChunkNumber { get; set; }
    public Guid SeriesId { get; set; }
    public Guid MeasurementId { get; set; }
}
