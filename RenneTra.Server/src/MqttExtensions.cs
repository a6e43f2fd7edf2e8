/*
 * Lets a caller attach one topic-subscribed handler and one topic-unsubscribed handler to each
 * MqttServer, so that repeated calls replace the handler instead of adding more. Each public
 * method checks its arguments, turns a synchronous Action into a Task-returning delegate, and
 * passes it to a private Set method. That method unhooks the handler it stored earlier for the
 * server, hooks the new one onto the server's event and stores it. The stored handlers are kept in
 * ConditionalWeakTables keyed by server, so a stored entry does not keep its server alive.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MQTTnet.Server;

namespace RenneTra.Server
{
    public static class MqttExtensions
    {
        /// <summary>
        /// Holds the delegate that was last attached to each server's subscribed event, so that it
        /// can be detached again with -=. The table also serves as the lock object.
        /// </summary>
        private static readonly ConditionalWeakTable<MqttServer, Func<ClientSubscribedTopicEventArgs, Task>>
            SubscribedHandlers = new();

        private static readonly ConditionalWeakTable<MqttServer, Func<ClientUnsubscribedTopicEventArgs, Task>>
            UnsubscribedHandlers = new();

        public static MqttServer UseTopicSubscribedHandler(this MqttServer server, Func<ClientSubscribedTopicEventArgs, Task> handler)
        {
            if (server is null)
                throw new ArgumentNullException(nameof(server));

            // A null handler throws ArgumentException with only the parameter name set, not
            // ArgumentNullException.
            _ = handler ?? throw new ArgumentException(null, nameof(handler));

            return SetTopicSubscribedHandler(server, handler);
        }

        public static MqttServer UseClientConnectedHandler(this MqttServer server, Action<ClientSubscribedTopicEventArgs> handler)
        {
            if (server is null)
                throw new ArgumentNullException(nameof(server));

            _ = handler ?? throw new ArgumentException(null, nameof(handler));

            // Runs the synchronous callback inline and then returns an already completed task, so
            // it fits the async event signature.
            return SetTopicSubscribedHandler(server, args =>
            {
                handler(args);
                return Task.CompletedTask;
            });
        }

        private static MqttServer SetTopicSubscribedHandler(MqttServer server, Func<ClientSubscribedTopicEventArgs, Task> handler)
        {
            // This replaces any handler set earlier through these helpers, so only the last
            // registration is ever called.
            lock (SubscribedHandlers)
            {
                // The Remove is needed because ConditionalWeakTable.Add throws if the key is
                // already present, so a second registration would fail without it. The lock keeps
                // this check, removal and addition together for concurrent callers.
                if (SubscribedHandlers.TryGetValue(server, out var previous))
                {
                    // Detaching needs the stored delegate instance, because the Action overload
                    // creates a new lambda object on every call.
                    server.ClientSubscribedTopicAsync -= previous;
                    SubscribedHandlers.Remove(server);
                }

                server.ClientSubscribedTopicAsync += handler;
                SubscribedHandlers.Add(server, handler);
            }

            return server;
        }

        public static MqttServer UseTopicUnsubscribedHandler(this MqttServer server, Func<ClientUnsubscribedTopicEventArgs, Task> handler)
        {
            if (server is null)
                throw new ArgumentNullException(nameof(server));

            // Performs the same checks as the subscribed overloads, written as a conditional
            // expression.
            return handler is null ? throw new ArgumentException(
                null, nameof(handler)) : SetTopicUnsubscribedHandler(server, handler);
        }

        public static MqttServer UseTopicUnsubscribedHandler(this MqttServer server, Action<ClientUnsubscribedTopicEventArgs> handler)
        {
            if (server is null)
                throw new ArgumentNullException(nameof(server));

            return handler is null ? throw new ArgumentException(
                null, nameof(handler)) : SetTopicUnsubscribedHandler(server, args =>
            {
                handler(args);
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// Same as the subscribed case: the previous unsubscribe handler is replaced and the server
        /// returned.
        /// </summary>
        private static MqttServer SetTopicUnsubscribedHandler(MqttServer server, Func<ClientUnsubscribedTopicEventArgs, Task> handler)
        {
            lock (UnsubscribedHandlers)
            {
                if (UnsubscribedHandlers.TryGetValue(server, out var previous))
                {
                    server.ClientUnsubscribedTopicAsync -= previous;
                    UnsubscribedHandlers.Remove(server);
                }

                server.ClientUnsubscribedTopicAsync += handler;
                UnsubscribedHandlers.Add(server, handler);
            }

            return server;
        }
    }
}
