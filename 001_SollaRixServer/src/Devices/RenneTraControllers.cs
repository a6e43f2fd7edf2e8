using SollaRix.Server.Contract;
using SollaRix.Server.PatTester.Controller;
using SollaRix.Server.PatTester.Controller.RenneTra;

namespace SollaRix.Server.Devices;

// Stand-ins: the event-sourced generation's controller (an IController over the tester's older HTTP
// status/connect API, MQTT and RenneTra streams) is in no file; 032 holds only its parts (ControllerBase,
// RenneTraConnection, RenneTraClientConnection). The NorraVio daemon serves none of that protocol (its older
// api/device controller is left out of its build: no `isAvailable` in api/status/device, no
// api/device/connect; no RenneTra stream server), so controllers connect through the newer generation
// (011 RuntimeController over SignalR `/controller`). These factories let DeviceModule register the
// device services and refuse to open such a connection.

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
