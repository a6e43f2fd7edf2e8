namespace SollaRix.Server.Contract.Connections.State;

/// <summary>
/// Connection state of all registered controllers together: whether all are connected and which
/// are not. Two states are equal when the flag and the disconnected devices (in order) are, so an
/// unchanged state can be filtered out before it is sent to the clients.
/// </summary>
public record SystemDevicesState
{
    public bool AllDevicesConnected { get; init; }

    public IList<SystemDeviceDisconnected> DisconnectedDevices { get; init; } = new List<SystemDeviceDisconnected>();

    public virtual bool Equals(SystemDevicesState? other) =>
        other is not null
        && AllDevicesConnected == other.AllDevicesConnected
        && (DisconnectedDevices ?? Array.Empty<SystemDeviceDisconnected>())
            .SequenceEqual(other.DisconnectedDevices ?? Array.Empty<SystemDeviceDisconnected>());

    public override int GetHashCode() =>
        HashCode.Combine(AllDevicesConnected, DisconnectedDevices?.Count ?? 0);
}

/// <summary>
/// A registered controller that is not connected.
/// </summary>
public record SystemDeviceDisconnected
{
    public string? DeviceName { get; init; }
}
