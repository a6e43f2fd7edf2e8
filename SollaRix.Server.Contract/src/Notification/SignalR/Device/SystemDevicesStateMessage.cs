using SollaRix.Server.Contract.Connections.State;

namespace SollaRix.Server.Contract.Notification.SignalR.Device;

/// <summary>
/// Tells the web clients whether all registered controllers are connected, and names those that
/// are not. Sent when the state changes and to every client that connects.
/// </summary>
public record SystemDevicesStateMessage : IConcurrentSignalRMessage
{
    public bool AllDevicesConnected { get; init; }

    public IList<SystemDeviceDisconnected> DisconnectedDevices { get; init; } = new List<SystemDeviceDisconnected>();
}
