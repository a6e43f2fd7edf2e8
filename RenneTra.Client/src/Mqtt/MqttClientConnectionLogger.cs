/*
 * Decorates another IMqttClientConnection with logging and changes nothing that passes through.
 * State changes and received payload sizes are logged by Do steps on the wrapped observables,
 * while start, send and dispose log first and then delegate.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace RenneTra.Client.Mqtt;

public class MqttClientConnectionLogger : IMqttClientConnection
{
    private readonly ILogger<MqttClientConnectionLogger> _logger;
    private readonly IMqttClientConnection _connection;

    /// <summary>
    /// The Do callbacks read this when an item passes, not when they are built, so items after
    /// StartAsync are logged with the started server and name.
    /// </summary>
    private StreamClientConfig _config = new();

    public MqttClientConnectionLogger(ILogger<MqttClientConnectionLogger> logger, IMqttClientConnection connection)
    {
        _logger = logger;
        _connection = connection;

        ConnectedObservable = connection.ConnectedObservable.Do(i =>
            _logger.LogInformation("{Server}-{Name}-> Client connected {Connected}", _config.ServerUri, _config.Name,
                i.IsConnected)
        );

        ResponseObservable = connection.ResponseObservable.Do(item =>
            _logger.LogTrace("{Server}-{Name}-> Received Message. Number of Bytes {NumberOfBytes}",
                _config.ServerUri, _config.Name, item.Length)
        );
    }

    public async ValueTask DisposeAsync()
    {
        // Logged before the wrapped connection is disposed, so the entry is written even if
        // disposal throws.
        _logger.LogInformation("{Server}-{Name}-> Dispose ", _config.ServerUri, _config.Name);
        await _connection.DisposeAsync();
    }

    /// <inheritdoc />
    public IObservable<MqttConnectionStateChanged> ConnectedObservable { get; }
    public IObservable<MqttConnectionStateChanged> DisconnectedObservable { get;  }

    /// <inheritdoc />
    public IObservable<byte[]> ResponseObservable { get; }

    /// <inheritdoc />
    public Task StartAsync(StreamClientConfig config)
    {
        // Stored before delegating, so this log line and every later one carry the new config.
        _config = config;
        
        _logger.LogInformation("{Server}-{Name}-> Starting Client", _config.ServerUri, _config.Name);
        return _connection.StartAsync(config);
    }

    /// <inheritdoc />
    public Task SendRequestAsync(byte[] request)
    {
        _logger.LogTrace("{Server}-{Name}-> Sending Request to Client. Number of Bytes {NumberOfBytes}", _config.ServerUri, _config.Name, request.Length);
        return _connection.SendRequestAsync(request);
    }
}
