using System;
using System.Threading.Tasks;

namespace RenneTra.Client.Mqtt;

/// <summary>
/// Handles Communication with the mqtt broker
/// </summary>
public interface IMqttClientConnection : IAsyncDisposable
{
    /// <summary>
    /// Observable to monitor the connection to the mqtt broker
    /// </summary>
    IObservable<MqttConnectionStateChanged> ConnectedObservable { get; }

    /// <summary>
    /// Observable which gets called if the mqtt broker calls back
    /// </summary>
    IObservable<byte[]> ResponseObservable { get; }

    /// <summary>
    /// Opens the connection to the mqtt broker
    /// </summary>
    /// <param name="config"></param>
    Task StartAsync(StreamClientConfig config);

    /// <summary>
    /// Sends a request 
    /// </summary>
    /// <param name="request"></param>
    Task SendRequestAsync(byte[] request);
}
