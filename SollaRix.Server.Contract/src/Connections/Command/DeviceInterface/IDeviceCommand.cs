namespace SollaRix.Server.Contract.Connections.Command.DeviceInterface;

/// <summary>
/// A command sent to a controller device over its connection (reset, status, start script, …).
/// </summary>
public interface IDeviceCommand
{
}
