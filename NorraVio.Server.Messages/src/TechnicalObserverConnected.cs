/*
 * Record pairing an observer name with an IDeviceObserver; equality also compares the observer
 * through its default equality.
 */
using NorraVio.Core.Observers;

namespace NorraVio.Server.Messages;

public record TechnicalObserverConnected(string ObserverName, IDeviceObserver DeviceObserver);
