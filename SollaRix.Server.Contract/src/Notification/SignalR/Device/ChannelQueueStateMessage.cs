/*
 * Reports one channel's queue and transfer counters on a device as a SignalR message record.
 */
namespace SollaRix.Server.Contract.Notification.SignalR.Device;

using SignalR;

public record ChannelQueueStateMessage : IConcurrentSignalRMessage
{
    public Guid DeviceId { get; init; }
    public Guid ChannelId { get; init; }
    /// <summary>
    /// Unsigned, so unlike the two processed counters it can't hold a negative count.
    /// </summary>
    public ulong ItemsInQueue { get; init; }
    public long ItemsProcessedController { get; init; }
    public long ItemsProcessedServer { get; init; }
    public int BytesSended { get; init; }
    public int BytesReceived { get; init; }
}
