using System;
using System.Threading.Tasks;
using MQTTnet.Server;

namespace RenneTra.Server
{
    /// <summary>
    /// Fluent helpers that set the single subscribe or unsubscribe handler on an MQTT server and
    /// return that same server, so calls can be chained.
    /// </summary>
    public static class MqttExtensions
    {
        public static IMqttServer UseTopicSubscribedHandler(this IMqttServer server, Func<MqttServerClientSubscribedTopicEventArgs, Task> handler)
        {
            if (server is null)
                throw new ArgumentNullException(nameof(server));

            // A null handler throws ArgumentException rather than ArgumentNullException. The other
            // public overloads do the same.
            _ = handler ?? throw new ArgumentException(null, nameof(handler));

            return UseTopicSubscribedHandler(server, new MqttServerClientSubscribedTopicHandlerDelegate(handler));
        }

        /// <summary>
        /// Registers the action as the topic-subscribed handler, which is the same slot the
        /// overload above sets.
        /// </summary>
        public static IMqttServer UseClientConnectedHandler(this IMqttServer server, Action<MqttServerClientSubscribedTopicEventArgs> handler)
        {
            if (server is null)
                throw new ArgumentNullException(nameof(server));

            _ = handler ?? throw new ArgumentException(null, nameof(handler));

            return UseTopicSubscribedHandler(server, new MqttServerClientSubscribedTopicHandlerDelegate(handler));
        }

        private static IMqttServer UseTopicSubscribedHandler(this IMqttServer server, IMqttServerClientSubscribedTopicHandler handler)
        {
            if (server is null)
            {
                throw new ArgumentNullException(nameof(server));
            }

            // This replaces any handler set earlier, so only the last registration is ever called.
            server.ClientSubscribedTopicHandler = handler;
            return server;
        }

        public static IMqttServer UseTopicUnsubscribedHandler(this IMqttServer server, Func<MqttServerClientUnsubscribedTopicEventArgs, Task> handler)
        {
            if (server is null)
                throw new ArgumentNullException(nameof(server));

            return handler is null ? throw new ArgumentException(
                null, nameof(handler)) : UseTopicUnSubscribedHandler(server, (IMqttServerClientUnsubscribedTopicHandler)new MqttServerClientUnsubscribedTopicHandlerDelegate(handler));
        }

        public static IMqttServer UseTopicUnsubscribedHandler(this IMqttServer server, Action<MqttServerClientUnsubscribedTopicEventArgs> handler)
        {
            if (server is null)
                throw new ArgumentNullException(nameof(server));

            return handler is null ? throw new ArgumentException(
                null, nameof(handler)) : UseTopicUnSubscribedHandler(server, (IMqttServerClientUnsubscribedTopicHandler)new MqttServerClientUnsubscribedTopicHandlerDelegate(handler));
        }

        /// <summary>
        /// Same as the subscribed case: the assignment replaces the previous unsubscribe handler
        /// and returns the server.
        /// </summary>
        private static IMqttServer UseTopicUnSubscribedHandler(this IMqttServer server, IMqttServerClientUnsubscribedTopicHandler handler)
        {
            if (server is null)
            {
                throw new ArgumentNullException(nameof(server));
            }

            server.ClientUnsubscribedTopicHandler = handler;
            return server;
        }
    }
}
