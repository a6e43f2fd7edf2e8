namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages;

/// <summary>
/// The error message informs about an exception in the message generating system.
/// </summary>
public record ErrorMessage : DeviceEventBase
{
    /// <summary>
    /// The exception is shown here.
    /// </summary>
    public Exception Exception { get; init; }
}
