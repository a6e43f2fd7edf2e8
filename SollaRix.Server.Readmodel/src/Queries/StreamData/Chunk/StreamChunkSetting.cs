/*
 * Holds the point count at which a series chunk counts as full.
 */
namespace SollaRix.Server.Readmodel.Queries.StreamData.Chunk;

public class StreamChunkSetting
{
    public int ChunkSize { get; set; }
}
