using SollaRix.Server.Contract.Logging;
using MessagePack;

namespace SollaRix.Server.Contract.Notification.SignalR.Device;

/// <summary>
///   A log item has been created. / Device log item has been sent to the backend.
/// </summary>
/// <param name="ResponseId"> The response id of the message. </param>
/// <param name="VersionNumber"> The version number of the message. </param>
/// <param name="DeviceId"> The device id of the message. </param>
/// <param name="LogMessage"> The log message. </param>
/// <param name="Severity"> The log severiy. </param>
/// <param name="Created"> The time, the message was created. </param>
/// <param name="Source"> The source, where the message originated. </param>
[MessagePackObject]
public record DeviceLogDtoMessage : IConcurrentSignalRMessage
{
    /// <summary>
    ///   ResponseId, so the sender knows, which request this response belongs to.
    /// </summary>
    [Key(0)]
    public Guid ResponseId { get; init; }

    /// <summary>
    ///   Version number of the message.
    /// </summary>
    [Key(1)]
    public long VersionNumber { get; init; }

    /// <summary>
    ///   DeviceId of the device.
    /// </summary>
    [Key(2)]
    public Guid DeviceId { get; init; }

    /// <summary>
    ///   Log message.
    /// </summary>
    [Key(3)]
    public string? LogMessage { get; init; }

    /// <summary>
    ///   The severity of the log item.
    /// </summary>
    [Key(4)]
    public LogSeverity Severity { get; init; }

    /// <summary>
    ///   Time, when the log item was created.
    /// </summary>
    [Key(5)]
    public DateTimeOffset Created { get; init; }

    /// <summary>
    ///   Source, where the message has originated.
    /// </summary>
    [Key(6)]
    public LogSource Source { get; init; }
}
