namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages;

/// <summary>
/// The ConnectionStateChanged message informs interested parties, that the Connection to the device has changed its state. The list of states is in the UsbConnectionState enumeration.
/// </summary>
public record ConnectionStateChanged : DeviceChannelEventBase
{
    /// <summary>
    /// Allowed values come from the UsbConnectionState enumeration.
    /// </summary>
    public UsbConnectionState State { get; set; }
    /// <summary>
    /// Identifies the connection itself, separate from the inherited EventId.
    /// </summary>
    public Guid ConnectionId { get; set; }
}
