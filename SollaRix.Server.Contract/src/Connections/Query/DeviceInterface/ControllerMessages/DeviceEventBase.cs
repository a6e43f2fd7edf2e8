namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages;

/// <summary>
/// The base message for all events that originate from a MIDEVIO-Daemon instance. They include the eventId, timeCreated and the id of the device that send them.
/// </summary>
public abstract record DeviceEventBase : IDeviceEvent
{
    /// <summary>
    /// Unlike CorrelationId, this has no initializer and must be set by the sender.
    /// </summary>
    public Guid EventId { get; set; }

    public DateTimeOffset Created { get; set; }

    public Guid DeviceId { get; set; }
    public ulong Position { get; set; }
    /// <summary>
    /// A new value is generated for each constructed message, and a record 'with' copy keeps the
    /// original's value.
    /// </summary>
    public Guid CorrelationId { get; set; } = Guid.NewGuid();
}
