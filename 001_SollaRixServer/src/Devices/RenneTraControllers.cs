using SollaRix.Server.Contract;
using SollaRix.Server.PatTester.Controller;
using SollaRix.Server.PatTester.Controller.RenneTra;

namespace SollaRix.Server.Devices;

// Stand-ins: the event-sourced generation's RenneTra/MQTT controller connection (ControllerBase,
// RenneTraConnection, RenneTraClientConnection) is in no file, and the NorraVio daemon runs no RenneTra
// stream server; controllers connect through the newer generation (011 RuntimeController over SignalR).
// These factories let DeviceModule register the device services and refuse to open such a connection.

public record RenneTraConnectionConfig;

public record RenneTraClientConnectionConfig;

public class RenneTraConnectionFactory : IFactory<IRenneTraConnection, RenneTraConnectionConfig>
{
    public IRenneTraConnection Create(RenneTraConnectionConfig config) =>
        throw new NotSupportedException("RenneTra controller connections are not part of this build");
}

public class RenneTraClientConnectionFactory : IFactory<IRenneTraClientConnection, RenneTraClientConnectionConfig>
{
    public IRenneTraClientConnection Create(RenneTraClientConnectionConfig config) =>
        throw new NotSupportedException("RenneTra controller connections are not part of this build");
}

public class ControllerFactory : IFactory<IController, ControllerConfiguration>
{
    public IController Create(ControllerConfiguration config) =>
        throw new NotSupportedException($"RenneTra controller {config} cannot be connected: its connection is not part of this build");
}
