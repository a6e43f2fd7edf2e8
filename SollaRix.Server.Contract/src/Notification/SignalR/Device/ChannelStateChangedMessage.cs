/*
 * Signals a channel's new state as a plain string, keyed by device and channel ids.
 */
namespace SollaRix.Server.Contract.Notification.SignalR.Device;

using SignalR;

public record ChannelStateChangedMessage : IConcurrentSignalRMessage
{
    public Guid DeviceId { get; init; }
    public Guid ChannelId { get; init; }
    public string ChannelState { get; init; }
}
