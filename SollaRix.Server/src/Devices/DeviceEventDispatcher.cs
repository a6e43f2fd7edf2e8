using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.PatTester.Controller.RenneTra;

namespace SollaRix.Server.Devices;

/// <summary>
/// Hands a device event to every handler that names its type; the event pauses its source when
/// one handler asks for it.
/// </summary>
public class DeviceEventDispatcher : IDeviceEventDispatcher
{
    private readonly ILogger<DeviceEventDispatcher> _logger;
    private readonly IDictionary<string, Type> _eventTypes;
    private readonly Func<IList<IHandleDeviceEvent>> _handlers;

    public DeviceEventDispatcher(ILogger<DeviceEventDispatcher> logger, IDictionary<string, Type> eventTypes,
        Func<IList<IHandleDeviceEvent>> handlers)
    {
        _logger = logger;
        _eventTypes = eventTypes;
        _handlers = handlers;
    }

    public async Task<DispatchResult> HandleAsync(IDeviceEvent @event)
    {
        var type = @event.GetType();
        if (!_eventTypes.ContainsKey(type.FullName ?? type.Name))
            _logger.LogTrace("Device event {Type} is no registered device message", type.Name);

        var result = DispatchResult.Default;
        foreach (var handler in _handlers().Where(handler => handler.Types.Any(item => item.IsAssignableFrom(type))))
        {
            var handled = await handler.HandleAsync(@event).ConfigureAwait(false);
            result.ShouldPause |= handled.ShouldPause;
        }

        return result;
    }
}

/// <summary>
/// Looks device message types up by their class name.
/// </summary>
public class EventResolver(IDictionary<string, Type> eventTypes) : IEventResolver
{
    public bool TryGetEventType(string name, out Type resolvedType) => eventTypes.TryGetValue(name, out resolvedType!);
}
