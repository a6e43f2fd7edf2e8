/*
 * Carries the client id and topic filter of one subscription to subscription handlers.
 */
namespace RenneTra.Server.Mqtt
{
    public class ClientSubscribedTopicEvent
    {
        public string ClientId { get; set; } = string.Empty;

        public string Topic { get; set; } = string.Empty;
    }
}
