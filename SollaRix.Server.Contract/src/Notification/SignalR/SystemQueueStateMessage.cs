/*
 * Carries queue counters (items waiting, items processed by controller and by server) and byte
 * counts sent and received, all as init-only values.
 */
namespace SollaRix.Server.Contract.Notification.SignalR;

public record SystemQueueStateMessage : IConcurrentSignalRMessage
{
    public ulong ItemsInQueue { get; init; }

    public long ItemsProcessedController { get; init; }

    public long ItemsProcessedServer { get; init; }

    public int BytesSended { get; init; }

    public int BytesReceived { get; init; }
}
