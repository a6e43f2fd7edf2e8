/*
 * Forwards device DTOs to a client over an acknowledging SignalR connection until the connection
 * is marked lost. After that, each send is dropped with a warning.
 */
using NorraVio.Core.Observers;
using NorraVio.Hardware.Extensions;
using Microsoft.Extensions.Logging;

namespace NorraVio.Server.SignalR;

public class SignalRDeviceObserver : IDeviceObserver
{
    private readonly AcknowledgingSignalRConnection _connection;
    private readonly ILogger<SignalRDeviceObserver> _logger;

    public bool LostConnection { get; private set; }

    public SignalRDeviceObserver(AcknowledgingSignalRConnection connection, ILogger<SignalRDeviceObserver> logger)
    {
        _connection = connection;
        // Wraps the given logger with a Scope of SignalR instead of storing it directly.
        _logger = new ScopedLogger<SignalRDeviceObserver>(logger, new Dictionary<string, object> { { "Scope", "SignalR" } });
    }

    public async Task SendToClientAsync<T>(T data) where T : IDto
    {
        if (LostConnection)
        {
            _logger.LogWarning("Not sending message due to lost connection");
            return;
        }

        await _connection.SendToClientAsync(data).ConfigureAwait(false);
    }

    public void SetConnectionLost()
    {
        _logger.LogWarning("Marking connection as lost");

        // Nothing in this class clears this flag, so every later SendToClientAsync call returns
        // early.
        LostConnection = true;
    }
}
