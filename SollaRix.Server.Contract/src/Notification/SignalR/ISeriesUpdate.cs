/*
 * Locates an update by chunk id and its position within that chunk.
 */
namespace SollaRix.Server.Contract.Notification.SignalR;

public interface ISeriesUpdate
{
    int ChunkId { get; set; }
    int PositionInChunk { get; set; }
}
