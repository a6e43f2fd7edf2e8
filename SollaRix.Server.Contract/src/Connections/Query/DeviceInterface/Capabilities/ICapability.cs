namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.Capabilities;

/// <summary>
/// Something a controller channel reports it can do; the presence of a capability's type in
/// IChannelConnection.Capabilities is all it tells.
/// </summary>
public interface ICapability
{
}
