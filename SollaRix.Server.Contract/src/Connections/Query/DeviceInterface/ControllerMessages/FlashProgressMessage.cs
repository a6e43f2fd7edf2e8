namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages;

/// <summary>
/// The FlashProgressMessage reports the progress of a running flash operation from the MIDEVIO-Daemon instance to the consumer.
/// </summary>
public record FlashProgressMessage : DeviceChannelEventBase
{
    public UpdateOperationType ProgressType { get; set; }

    /// <summary>
    /// The type enforces no range, so consumers should not assume bounds.
    /// </summary>
    public double PercentageDone { get; set; }

    /// <summary>
    /// Stays zero unless the sender sets it.
    /// </summary>
    public int RetryCounter { get; set; } = 0;
}
