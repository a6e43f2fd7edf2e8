namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages;

/// <summary>
/// The DeviceInfoChanged message is sent by a MIDEVIO-Daemon after an information update for the device is recorded.
/// </summary>
public record DeviceInfoChanged : DeviceEventBase
{
    /// <summary>
    /// All of this info is nullable, so any field may be absent.
    /// </summary>
    public Version? MidevioDaemonVersion { get; set; }

    public string? IpAddress { get; set; }

    public string? Hostname { get; set; }

    public Guid InstanceId { get; set; }
}
