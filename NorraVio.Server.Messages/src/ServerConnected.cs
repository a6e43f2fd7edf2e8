/*
 * Immutable record carrying a connection id, server Guid, host name, PatTesterName and an
 * IDeviceObserver, compared by value.
 */
using NorraVio.Core.Observers;

namespace NorraVio.Server.Messages;

public record ServerConnected(string NetworkConnectionId, Guid ServerId, string ServerHostName, string PatTesterName, IDeviceObserver DeviceObserver);
