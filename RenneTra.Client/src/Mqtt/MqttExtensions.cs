using MQTTnet.Extensions.ManagedClient;
using System;
using System.Threading.Tasks;

namespace RenneTra.Client.Mqtt
{
    /// <summary>
    /// Extension class for managed client
    /// </summary>
    public static class MqttExtensions
    {
        /// <summary>
        /// Sets the connection failed handler: it is called after each failed connection attempt,
        /// with the exception that ended it. A later call replaces the handler set before, and a
        /// null handler clears it.
        /// </summary>
        public static IManagedMqttClient UseConnectionFailedHandler(this IManagedMqttClient client, Action<ConnectingFailedEventArgs>? handler)
        {
            if (client == null) throw new ArgumentNullException(nameof(client));

            if (handler == null)
            {
                return UseConnectionFailedHandler(client, (Func<ConnectingFailedEventArgs, Task>?)null);
            }

            return UseConnectionFailedHandler(client, args =>
            {
                handler(args);
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// Asynchronous form of <see cref="UseConnectionFailedHandler(IManagedMqttClient, Action{ConnectingFailedEventArgs})"/>.
        /// </summary>
        public static IManagedMqttClient UseConnectionFailedHandler(this IManagedMqttClient client, Func<ConnectingFailedEventArgs, Task>? handler)
        {
            if (client == null) throw new ArgumentNullException(nameof(client));

            // Replaces any existing handler set through this method; the client keeps only one.
            lock (Handlers)
            {
                if (Handlers.TryGetValue(client, out var previous))
                {
                    client.ConnectingFailedAsync -= previous;
                    Handlers.Remove(client);
                }

                if (handler != null)
                {
                    client.ConnectingFailedAsync += handler;
                    Handlers.Add(client, handler);
                }
            }

            return client;
        }

        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<IManagedMqttClient, Func<ConnectingFailedEventArgs, Task>> Handlers = new();
    }
}
