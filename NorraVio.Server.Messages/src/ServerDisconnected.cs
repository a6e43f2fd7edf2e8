/*
 * Record carrying a network connection id and server Guid, the same first two fields that
 * ServerConnected holds.
 */
namespace NorraVio.Server.Messages;

public record ServerDisconnected(string NetworkConnectionId, Guid ServerId);
