/*
 * Declares an MQTT server connection that takes handlers for subscriptions, disconnects and
 * received messages, is started with a token, and publishes messages.
 */
namespace RenneTra.Server.Mqtt;

public interface IMqttServerConnection : IDisposable
{
    void RegisterTopicSubscribed(Func<ClientSubscribedTopicEvent, Task> handler);

    void RegisterClientDisconnected(Func<ClientDisconnected, Task> handler);

    void RegisterMessageReceived(Func<ApplicationMessageEvent, Task> handler);

    Task StartAsync(CancellationToken token);

    string ClientId { get; }

    Task PublishAsync(MessageToSend messageToSend);
}
