/*
 * Record carrying only an observer name, with no IDeviceObserver, unlike
 * TechnicalObserverConnected, which holds both.
 */
namespace NorraVio.Server.Messages;

public record TechnicalObserverDisconnected(string ObserverName);
