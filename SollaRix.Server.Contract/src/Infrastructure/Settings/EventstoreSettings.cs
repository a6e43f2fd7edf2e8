/*
 * Connection options for the event store: server, credentials, TCP and HTTP ports, heartbeat
 * timing and operation logging.
 */
namespace SollaRix.Server.Contract.Infrastructure.Settings;

public class EventstoreSettings
{
    public string Server { get; set; }
    public string User { get; set; }
    public string Password { get; set; }
    public int TcpPort { get; set; }
    public int HttpPort { get; set; }
    public TimeSpan HeartbeatTimeout { get; set; }
    public TimeSpan HeartbeatInterval { get; set; }
    public bool LogOperations { get; set; }
}
