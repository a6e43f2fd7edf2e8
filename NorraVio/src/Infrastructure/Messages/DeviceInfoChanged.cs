using NorraVio.Infrastructure.Pipeline;

namespace NorraVio.Infrastructure.Messages;
/// <summary>
/// Basic info on the local system - only valid per process
/// </summary>
public sealed record DeviceInfoChanged : IPipelineMessage
{
    /// <summary>
    /// message id
    /// </summary>
    public Guid EventId
    {
        // The ctor never sets this, so it stays Guid.Empty unless the sender assigns it; Created
        // likewise stays at default(DateTimeOffset).
        get;
        set;
    }
    /// <summary>
    /// timestamp of message creation
    /// </summary>
    public DateTimeOffset Created
    {
        get;
        set;
    }
    /// <summary>
    /// Local NORRAVIO Core Daemon software version
    /// </summary>
    public Version MidevioDaemonVersion
    {
        get;
        set;
    }

    /// <summary>
    /// The machine's network IP Address as a string (currently not used)
    /// </summary>
    public string IpAddress
    {
        get;
        set;
    }

    /// <summary>
    /// The machine's hostname
    /// </summary>
    public string Hostname
    {
        get;
        set;
    }

    /// <summary>
    /// The instance ID of this NORRAVIO core. This will change with every start of the daemon and
    /// is used for correltation of log entries
    /// </summary>
    public Guid InstanceId
    {
        // Also left as Guid.Empty by the ctor.
        get;
        set;
    }

    /// <summary>
    /// default ctor
    /// </summary>
    public DeviceInfoChanged()
    {
        // new Version() is 0.0; the strings start empty, so none of these three is null after
        // construction.
        MidevioDaemonVersion = new Version();
        IpAddress = string.Empty;
        Hostname = string.Empty;
    }
}
