/*
 * Reports where an appended point landed: chunk, position within it, and last chunk number, which
 * starts at -1.
 */
namespace SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk;

public class AppendResult
{
    public int LastChunkNumber { get; set; } = -1;

    public int ChunkNumber { get; set; }

    public int PositionInChunk { get; set; }
    public SeriesData Data { get; set; }
}
