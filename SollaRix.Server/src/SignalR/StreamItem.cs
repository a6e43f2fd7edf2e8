/*
 * A batch of series data with flags for live state and for discarding it.
 */
using SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk;

namespace SollaRix.Server.SignalR;

public class StreamItem : IStreamItem
{ 
    public List<SeriesData> Data { get; set; } = new();
    public bool IsLive { get; set; }
    public bool Discard { get; set; }
}
