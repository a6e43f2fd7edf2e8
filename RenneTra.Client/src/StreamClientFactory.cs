/*
 * Builds stream clients, each given a freshly created logger and MQTT connection from the supplied
 * delegates.
 */
using System;
using RenneTra.Client.Mqtt;
using RenneTra.Shared;
using Microsoft.Extensions.Logging;

namespace RenneTra.Client;

public class StreamClientFactory : IFactory<IStreamClient, StreamClientConfig>
{
    private readonly Func<IMqttClientConnection> _clientConnectionFactory;
    private readonly Func<ILogger<StreamClient>> _loggerFactory;

    public StreamClientFactory(Func<ILogger<StreamClient>> loggerFactory,
        Func<IMqttClientConnection> clientConnectionFactory)
    {
        _loggerFactory = loggerFactory;
        _clientConnectionFactory = clientConnectionFactory;
    }

    /// <summary>
    /// Nothing is constructed until the Lazy value is first read; each call to Create yields a
    /// separate client with its own connection.
    /// </summary>
    public Lazy<IStreamClient> Create(StreamClientConfig config) => new(() =>
        new StreamClient(_loggerFactory.Invoke(), config,
            _clientConnectionFactory.Invoke()));
}
