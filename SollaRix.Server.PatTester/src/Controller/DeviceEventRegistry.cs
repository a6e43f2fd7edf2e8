/*
 * Binds an event type to its handler and an async dispatch delegate.
 */
using SollaRix.Server.Contract.Connections.Query;

namespace SollaRix.Server.PatTester.Controller;

public record DeviceEventRegistry(
    Type EventType,
    IHandleDeviceEvent DeviceEventHandler,
    Func<IDeviceEvent, Task<DispatchResult>> Action);
