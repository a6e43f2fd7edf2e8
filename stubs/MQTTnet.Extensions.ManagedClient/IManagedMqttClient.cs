// Stand-in for MQTTnet.Extensions.ManagedClient (the managed, reconnecting MQTT client), which has no
// release for MQTTnet 5: a small replacement over the MQTTnet 5 client with the members RenneTra.Client calls.

using MQTTnet.Packets;

namespace MQTTnet.Extensions.ManagedClient;

/// <summary>
/// A client that keeps itself connected: once started it connects, reconnects after a loss (waiting
/// <see cref="ManagedMqttClientOptions.AutoReconnectDelay"/> after a failed attempt), restores its
/// subscriptions after each connect and publishes enqueued messages when it is connected.
/// </summary>
public interface IManagedMqttClient : IDisposable
{
    bool IsStarted { get; }

    bool IsConnected { get; }

    event Func<MqttClientConnectedEventArgs, Task> ConnectedAsync;

    event Func<MqttClientDisconnectedEventArgs, Task> DisconnectedAsync;

    event Func<ConnectingFailedEventArgs, Task> ConnectingFailedAsync;

    event Func<MqttApplicationMessageReceivedEventArgs, Task> ApplicationMessageReceivedAsync;

    Task StartAsync(ManagedMqttClientOptions options);

    Task StopAsync();

    /// <summary>
    /// Remembers the filters; they are subscribed as soon as (and each time) the client is connected.
    /// </summary>
    Task SubscribeAsync(ICollection<MqttTopicFilter> topicFilters);

    Task UnsubscribeAsync(ICollection<string> topics);

    /// <summary>
    /// Queues the message; it is published, in queue order, while the client is connected.
    /// </summary>
    Task EnqueueAsync(MqttApplicationMessage applicationMessage);
}

public sealed class ConnectingFailedEventArgs : EventArgs
{
    public ConnectingFailedEventArgs(Exception exception)
    {
        Exception = exception;
    }

    public Exception Exception { get; }
}

public static class ManagedMqttClientExtensions
{
    public static IManagedMqttClient CreateManagedMqttClient(this MqttClientFactory factory) =>
        new ManagedMqttClient(factory.CreateMqttClient());

    public static Task SubscribeAsync(this IManagedMqttClient client, params MqttTopicFilter[] topicFilters) =>
        client.SubscribeAsync((ICollection<MqttTopicFilter>)topicFilters);

    public static Task UnsubscribeAsync(this IManagedMqttClient client, params string[] topics) =>
        client.UnsubscribeAsync((ICollection<string>)topics);
}
