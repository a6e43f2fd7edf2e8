namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages;

/// <summary>
/// The ConnectionUnavailableMessage is sent by the UsbConnector when its associated device was detected as not available for unknown reasons. This might be a device not responding to a start connection message.
/// </summary>
public record ConnectionUnavailableMessage : DeviceEventBase
{
    /// <summary>
    /// Identifies the unavailable connection, not the event, which has EventId.
    /// </summary>
    public Guid Id { get; set; }
}
