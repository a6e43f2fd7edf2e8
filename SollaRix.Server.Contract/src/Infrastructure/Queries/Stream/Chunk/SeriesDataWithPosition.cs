/*
 * Series point that also records which chunk number it belongs to.
 */
namespace SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk;

public class SeriesDataWithPosition : SeriesData
{
    public int ChunkNumber { get; set; }
}
