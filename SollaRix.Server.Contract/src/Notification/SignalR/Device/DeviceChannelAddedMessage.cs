/*
 * Announces a new channel on a device, giving its id, display name and channel number.
 */
namespace SollaRix.Server.Contract.Notification.SignalR.Device;

using SignalR;

public record DeviceChannelAddedMessage : IConcurrentSignalRMessage
{
    public Guid DeviceId { get; init; }
    public Guid ChannelId { get; init; }
    public string ChannelName { get; init; }
    public int ChannelNumber { get; init; }
}
