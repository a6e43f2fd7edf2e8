/*
 * Appends queued series points with their x and y value types and deletes a series. It also closes
 * chunks, given a chunk id, a finished flag and attribute field ids.
 */
using SollaRix.Server.Contract.Infrastructure.Streams.Events;

namespace SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk;

public interface IStreamChunkWriter
{
    Task<int> AppendAsync(Guid seriesId, Guid measurementId, MeasurementValueType xValueType, MeasurementValueType yValueType, Queue<SeriesData> data);
    Task DeleteAsync(Guid seriesId, Guid measurementId);
    Task<bool> CloseChunksAsync(int chunkId, Guid seriesId, Guid measurementId, bool seriesFinished, IList<Guid> attributesFieldIds);
}
