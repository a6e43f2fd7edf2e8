namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages;

/// <summary>
/// The ConnectionRemovedMessage is sent by the UsbConnector to indicate, that a connection has been removed and will not be reestablished. This will lead to the shutdown of the affected ChannelController.
/// </summary>
public record ConnectionRemovedMessage : DeviceEventBase
{
    /// <summary>
    /// Separate from the inherited EventId and DeviceId; this identifies the removed connection.
    /// </summary>
    public Guid Id { get; set; }
    /// <summary>
    /// Nullable, so consumers must handle a missing description.
    /// </summary>
    public string? FtdiDescription { get; set; }
}
