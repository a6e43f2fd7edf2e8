/*
 * Holds the device ID and base REST address one ConnectionHttp is bound to, both read-only.
 */
namespace SollaRix.Server.PatTester.Controller.Http.Connection;

public class ConnectionHttpConfiguration
{
    public ConnectionHttpConfiguration(Guid deviceId, Uri restConnection)
    {
        DeviceId = deviceId;
        RestConnection = restConnection;
    }

    public Guid DeviceId { get; }
    public Uri RestConnection { get; }
}
