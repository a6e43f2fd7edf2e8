using SollaRix.Server.Contract.Connections;

namespace SollaRix.Server.PatTester.Controller;

/// <summary>
/// What the controller factory needs to connect one controller: where it is, its MQTT and HTTP
/// ports, the address it reports back to, its credentials, the minimum firmware version and
/// whether it is reset on start (as ControllerCollection.RegisterDeviceAsync fills it).
/// </summary>
public record ControllerConfiguration(
    Uri ConnectionUri,
    Guid DeviceId,
    ControllerType Type,
    int MqttPort,
    int HttpPort,
    Uri RegisterOnControllerAs,
    string ControllerName,
    string UserName,
    string Password,
    SollaRix.Server.Contract.Connections.Query.DeviceInterface.Version MinimumVersion,
    bool ResetOnStart);
