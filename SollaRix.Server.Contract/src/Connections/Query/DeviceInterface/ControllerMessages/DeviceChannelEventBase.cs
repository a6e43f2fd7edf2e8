namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages;

/// <summary>
/// Contains information to which channel an event is deviced for.
/// </summary>
public record DeviceChannelEventBase : DeviceEventBase, IDeviceChannelEvent
{
    /// <summary>
    /// The Channel id
    /// </summary>
    public Guid ChannelId { get; set; }

    /// <summary>
    /// The Cell id
    /// </summary>
    public Guid CellId { get; set; }

    /// <summary>
    /// Not initialized here, so it holds the enum's default value unless the sender sets it.
    /// </summary>
    public ChannelType ChannelType { get; set; }
}
