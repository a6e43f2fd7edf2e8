// Stand-in for MQTTnet.Extensions.ManagedClient (the managed, reconnecting MQTT client), which has no
// release for MQTTnet 5: a small replacement over the MQTTnet 5 client with the members RenneTra.Client calls.

namespace MQTTnet.Extensions.ManagedClient;

/// <summary>
/// What the managed client does with a message enqueued while its queue is full.
/// </summary>
public enum MqttPendingMessagesOverflowStrategy
{
    DropOldestQueuedMessage,
    DropNewMessage
}

public sealed class ManagedMqttClientOptions
{
    /// <summary>
    /// Options of the underlying client, used for every connection attempt.
    /// </summary>
    public MqttClientOptions ClientOptions { get; set; } = new();

    /// <summary>
    /// Wait after a failed connection attempt before the next one.
    /// </summary>
    public TimeSpan AutoReconnectDelay { get; set; } = TimeSpan.FromSeconds(5);

    /// <summary>
    /// How often the connection is checked (and lost subscriptions restored) when nothing else
    /// wakes the client up.
    /// </summary>
    public TimeSpan ConnectionCheckInterval { get; set; } = TimeSpan.FromSeconds(1);

    public int MaxPendingMessages { get; set; } = int.MaxValue;

    public MqttPendingMessagesOverflowStrategy PendingMessagesOverflowStrategy { get; set; } =
        MqttPendingMessagesOverflowStrategy.DropNewMessage;
}

public sealed class ManagedMqttClientOptionsBuilder
{
    private readonly ManagedMqttClientOptions _options = new();
    private MqttClientOptionsBuilder? _clientOptionsBuilder;

    public ManagedMqttClientOptionsBuilder WithAutoReconnectDelay(TimeSpan value)
    {
        _options.AutoReconnectDelay = value;
        return this;
    }

    public ManagedMqttClientOptionsBuilder WithClientOptions(MqttClientOptionsBuilder builder)
    {
        _clientOptionsBuilder = builder ?? throw new ArgumentNullException(nameof(builder));
        return this;
    }

    public ManagedMqttClientOptionsBuilder WithMaxPendingMessages(int value)
    {
        _options.MaxPendingMessages = value;
        return this;
    }

    public ManagedMqttClientOptionsBuilder WithPendingMessagesOverflowStrategy(MqttPendingMessagesOverflowStrategy value)
    {
        _options.PendingMessagesOverflowStrategy = value;
        return this;
    }

    public ManagedMqttClientOptions Build()
    {
        if (_clientOptionsBuilder is not null)
            _options.ClientOptions = _clientOptionsBuilder.Build();
        return _options;
    }
}
