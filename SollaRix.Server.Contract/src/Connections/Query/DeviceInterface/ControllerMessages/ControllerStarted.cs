namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages;

/// <summary>
/// The ControllerStarted Message is sent after a successful start of a ChannelController.
/// </summary>
public record ControllerStarted : DeviceEventBase
{
    /// <summary>
    /// Separate from the inherited EventId.
    /// </summary>
    public Guid StartId { get; set; }
}
