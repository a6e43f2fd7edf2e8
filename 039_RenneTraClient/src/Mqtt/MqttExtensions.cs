using MQTTnet.Client.Connecting;
using MQTTnet.Extensions.ManagedClient;
using System;

namespace RenneTra.Client.Mqtt
{
    /// <summary>
    /// Extension class for managed client
    /// </summary>
    public static class MqttExtensions
    {
        /// <summary>
        /// Sets the connection failed handler.
        /// </summary>
        public static IManagedMqttClient UseConnectionFailedHandler(this IManagedMqttClient client, Action<MqttClientConnectedEventArgs> handler)
        {
            // The delegate overload forwards to the interface overload. When the handler is null,
            // the explicit cast selects the interface overload, which clears the handler.
            if (client == null) throw new ArgumentNullException(nameof(client));

            if (handler == null)
            {
                return UseConnectionFailedHandler(client, (IConnectingFailedHandler)null);
            }

            // handler is an Action here, so this call resolves back to this same method, not to
            // the interface overload.
            return UseConnectionFailedHandler(client, handler);
        }

        static IManagedMqttClient UseConnectionFailedHandler(this IManagedMqttClient client, IConnectingFailedHandler handler)
        {
            if (client == null) throw new ArgumentNullException(nameof(client));

            // Replaces any existing handler; the client keeps only one.
            client.ConnectingFailedHandler = handler;

            return client;
        }
    }
}
