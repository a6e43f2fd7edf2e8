/*
 * Keeps the live temperature-controller connections keyed by tag and merges their messages into
 * one observable. CreateAndStartAsync builds a connection from the factory, stores it, forwards
 * its messages into the shared subject, starts it and then emits a connected message. RemoveAsync
 * finds the tag by device path, disposes the connection and emits a disconnected message carrying
 * the tag's Id, while setpoint changes find their connection by that same Id. Disposal disposes
 * every stored connection and then completes the merged stream.
 */
using System.Collections.Concurrent;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using NorraVio.Board;
using NorraVio.Board.Messages;
using NorraVio.Core.Extensions;
using NorraVio.Device.Connections.Usb;
using NorraVio.Hardware.Extensions;
using NorraVio.Hardware.HardwareCommunications;
using Microsoft.Extensions.Logging;

namespace NorraVio.Device;

public class TemperatureControllerCollection : ITemperatureControllerCollection, IAsyncDisposable
{
    /// <summary>
    /// Receives both the forwarded connection messages and the collection's own connected and
    /// disconnected messages; it is exposed as Messages.
    /// </summary>
    private readonly Subject<object> _upstream;
    private ITemperatureControllerConnectionFactory _connectionFactory;

    private readonly ConcurrentDictionary<TemperatureControllerTag, ITemperatureControllerConnection> _temperatureControllers;
    private ILogger<TemperatureControllerCollection> _logger;

    public TemperatureControllerCollection(ILogger<TemperatureControllerCollection> logger,
        ITemperatureControllerConnectionFactory connectionFactory)
    {
        _logger = logger;
        _connectionFactory = connectionFactory;
        _upstream = new Subject<object>();
        _temperatureControllers = new ConcurrentDictionary<TemperatureControllerTag, ITemperatureControllerConnection>();
    }
    
    public IObservable<object> Messages => _upstream;

    public async Task CreateAndStartAsync(TemperatureControllerTag temperatureControllerTag)
    {
        var controllerConnection = _connectionFactory.Create(temperatureControllerTag);
        _temperatureControllers[temperatureControllerTag] = controllerConnection;
        
        // Subscribing before StartAsync lets messages emitted during start reach the merged
        // stream. A connection error is only logged and is not passed on, so the shared subject
        // keeps running.
        controllerConnection.Messages.Subscribe(
            i => _upstream.OnNext(i),
            ex => _logger.LogError(ex, "Failed listening to temperature controller connection")
        );

        await controllerConnection.StartAsync().ConfigureAwait(false);
        
        // Emitted only after StartAsync completes; if StartAsync throws, the exception reaches the
        // caller and no connected message is sent, although the entry stays stored.
        _upstream.OnNext(new TemperatureControllerConnectedMessage(temperatureControllerTag));
    }

    public async Task RemoveAsync(string devPath)
    {
        var temperatureControllerTag = GetTemperatureControllerTag(devPath);
        if (temperatureControllerTag == null) return;

        // A failed TryRemove means another removal took the entry between the lookup above and
        // this call.
        if (_temperatureControllers.TryRemove(temperatureControllerTag, out var controllerConnection))
        {
            try
            {
                await controllerConnection.DisposeAsync().ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                // A failed dispose is only logged, and the disconnected message below still goes
                // out, so subscribers learn of the removal either way.
                _logger.LogError(exception, "Failed disposing temperatureControllerConnection on removal");
            }
            
            _upstream.OnNext(new TemperatureControllerDisconnectedMessage(temperatureControllerTag.Id));
            _logger.LogInformation(
                "{TemperatureControllerId} -> Removed TemperatureController {Description}",
                temperatureControllerTag.Id,
                temperatureControllerTag.Description);
        }
        else
        {
            _logger.LogError(
                "{TemperatureControllerId} -> Failed removing temperatureController {Description} from collection",
                temperatureControllerTag.Id,
                temperatureControllerTag.Description);
        }
    }

    public async Task SetTemperatureSetPointAsync(Guid id, double setPoint, double? slope)
    {
        var temperatureControllerConnection = GetTemperatureControllerConnection(id);

        if (temperatureControllerConnection is null)
        {
            _logger.LogError("{TemperatureControllerId} -> Failed to set setpoint temp, temperature controller connection not found!", id);
            return;
        }
        
        await temperatureControllerConnection.SetTemperatureSetPointAsync(setPoint, slope).ConfigureAwait(false);
    }
    /// <summary>
    /// Returns null when no tag has this path; SingleOrDefault throws if more than one tag does.
    /// </summary>
    public TemperatureControllerTag? GetTemperatureControllerTag(string devPath)
    {
        return _temperatureControllers.Keys
            .SingleOrDefault(item => item.DevPath == devPath);
    }

    /// <summary>
    /// Resolves the Id to a tag and then the tag to its connection; an unknown Id gives a null tag,
    /// which is passed on to TryGetValueOrNull.
    /// </summary>
    private ITemperatureControllerConnection? GetTemperatureControllerConnection(Guid id)
    {
        var temperatureControllerTag = _temperatureControllers.Keys
            .SingleOrDefault(item => item.Id == id);
        
        return _temperatureControllers.TryGetValueOrNull(temperatureControllerTag);
    }

    public async ValueTask DisposeAsync()
    {
        foreach (var temperatureControllerConnection in _temperatureControllers.Values)
        {
            await temperatureControllerConnection.DisposeAsync().ConfigureAwait(false);
        }
        
        // Completing after the connections are disposed ends the merged stream for subscribers;
        // the dictionary itself is not cleared.
        _upstream.OnCompleted();
    }
}
