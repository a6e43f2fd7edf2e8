namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages;

/// <summary>
/// The ControllerUpdated Message is sent after a update of the IOControllerParameter of a ChannelController.
/// </summary>
public record ControllerUpdatedDeviceEvent : DeviceEventBase
{
    /// <summary>
    /// Separate from the inherited EventId.
    /// </summary>
    public Guid StartId { get; set; }

    /// <summary>
    /// This event is sent for failed updates too, so check this flag.
    /// </summary>
    public bool Successful { get; set; }
}
