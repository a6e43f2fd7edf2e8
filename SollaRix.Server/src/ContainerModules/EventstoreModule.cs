/*
 * Registers the EventStore client stack with Autofac: settings bound from the "EventStore"
 * configuration section, a map from event type names to event types, connection settings, a TCP
 * URI, an HTTP endpoint, a projections manager and one shared connection. The settings are bound
 * once when the module loads, and every registration lambda captures that single instance. The
 * connection factory connects synchronously, attaches lifecycle logging, then uses the projections
 * manager under a policy to switch system projections on and off before returning the connection.
 * Each aggregate type found by the assembly scan gets a hosted snapshot worker, and the
 * repositories and export/import services are registered after that.
 */
using Autofac;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Import.AggregateExportImport;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Streams;
using SollaRix.Server.Eventstore.AggregateExportImport;
using SollaRix.Server.Eventstore.Persistance.Commands;
using SollaRix.Server.Extensions;
using SollaRix.Server.Readmodel.Subscriptions.AggregateSubscriptions;
using SollaRix.Server.Tools;
using EventStore.ClientAPI;
using EventStore.ClientAPI.Projections;
using EventStore.ClientAPI.SystemData;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Polly.Registry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;

namespace SollaRix.Server.ContainerModules
{
#pragma warning disable IDE1006 // Naming Styles
    public class EventstoreModule : Autofac.Module
#pragma warning restore IDE1006 // Naming Styles
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            var eventStoreSettings = new EventstoreSettings();
            // Binding runs at Load time, not at resolve time, so App.Configuration must already be
            // built before the container is built.
            App.Configuration.GetSection("EventStore").Bind(eventStoreSettings);
            builder.RegisterInstance(eventStoreSettings).SingleInstance();

            // Only assemblies already loaded whose name starts with "sollarix" (any case) are
            // scanned; an assembly not yet loaded at this point contributes no events or
            // aggregates.
            var allAssemblies = AppDomain.CurrentDomain.GetAssemblies()
               .Where(item => item.FullName is not null
                           && item.FullName.ToLower().StartsWith("sollarix"))
               .ToList();

            builder.Register(_ => new UserCredentials(eventStoreSettings.User, eventStoreSettings.Password)).AsSelf().SingleInstance();

            var eventType = typeof(IEvent);

            // Keys are full type names, so two event types with the same full name in different
            // scanned assemblies make the Dictionary constructor throw ArgumentException when the
            // module loads.
            var allEvents =
            allAssemblies.SelectMany(a => a.GetTypes())
                        .Where(item => item.GetInterfaces().Contains(eventType))
                        .Select(x => new KeyValuePair<string, Type>(x.FullName!, x));
            builder.RegisterInstance(new Dictionary<string, Type>(allEvents))
                .As<IDictionary<string, Type>>().GlobalAutofacRegistrationModifications().SingleInstance();

            builder.RegisterType<EventStoreLogger>().As<EventStore.ClientAPI.ILogger>()
                   .GlobalAutofacRegistrationModifications();

            // The connection timeout is fixed at two minutes, while both heartbeat values come
            // from settings.
            builder.Register(_ => ConnectionSettings.Create()
                                              .KeepReconnecting()
                                              .KeepRetrying()
                                              .WithConnectionTimeoutOf(new TimeSpan(0, 2, 0))
                                              .SetHeartbeatTimeout(eventStoreSettings.HeartbeatTimeout)
                                              .SetHeartbeatInterval(eventStoreSettings.HeartbeatInterval)
                                              .Build())
                    .AsSelf().SingleInstance();

            builder.Register(_ =>
            {
                // The user and password are placed in the user-info part of the tcp URI, so the
                // connection target carries the credentials itself.
                var uri = new UriBuilder("tcp", eventStoreSettings.Server, eventStoreSettings.TcpPort)
                {
                    UserName = eventStoreSettings.User,
                    Password = eventStoreSettings.Password
                };
                return uri.Uri;
            })
            .Named<Uri>("EventStore")
            .SingleInstance();

            builder.Register(_ =>
            {
                // Server may be either a literal IP or a host name; for a host name the first IPv4
                // address from DNS is used, and First throws InvalidOperationException if DNS
                // returns no IPv4 address.
                if (IPAddress.TryParse(eventStoreSettings.Server, out var ip))
                    return new IPEndPoint(ip, eventStoreSettings.HttpPort);

                // This endpoint registration has no SingleInstance, so Autofac runs the factory,
                // and this DNS lookup, on every resolve.
                var ipHost = Dns.GetHostEntry(eventStoreSettings.Server);
                var aggregadeIp = ipHost.AddressList.First(address => address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);

                return new IPEndPoint(aggregadeIp, eventStoreSettings.HttpPort);
            })
            .Named<EndPoint>("EventStore");

            // The projections manager talks to the HTTP endpoint resolved above, with a 10-second
            // operation timeout, and is created anew on each resolve.
            builder.Register(item => new ProjectionsManager(item.Resolve<EventStore.ClientAPI.ILogger>(), item.ResolveNamed<EndPoint>("EventStore"), TimeSpan.FromSeconds(10)))
                   .AsSelf();
            builder.RegisterType<EventstoreProjectionSynchronizer>().As<IEventstoreProjectionSynchronizer>().GlobalAutofacRegistrationModifications();

            builder.Register(item =>
            {
                // "AggregateEventStore" becomes the connection name that the logging handlers
                // print through args.Connection.ConnectionName.
                var connection = EventStoreConnection.Create(item.Resolve<ConnectionSettings>(), item.ResolveNamed<Uri>("EventStore"), "AggregateEventStore");

                // The connect call blocks inside the factory, so the first resolve of the
                // connection waits until it completes; SingleInstance then hands that same
                // connected instance to every later consumer.
                connection.ConnectAsync().GetAwaiter().GetResult();
                var logger = item.Resolve<ILogger<EventstoreModule>>();
                logger.LogDebug("Created new RenneTraConnection");
                AddLoggingOfEventsToConnection(connection, logger);
                var policy = item.Resolve<IPolicyRegistry<CommandPolicyEnum>>().Get<Polly.ISyncPolicy>(CommandPolicyEnum.SECONDARY);
                var manager = item.Resolve<ProjectionsManager>();
                var credentials = item.Resolve<UserCredentials>();

                // All five calls run as one delegate under the SECONDARY policy, so if that policy
                // retries, calls that already succeeded run again.
                policy.Execute(() =>
                {
                    manager.EnableAsync("$by_category", credentials).GetAwaiter().GetResult();
                    manager.DisableAsync("$by_correlation_id", credentials).GetAwaiter().GetResult();
                    manager.DisableAsync("$by_event_type", credentials).GetAwaiter().GetResult();
                    manager.DisableAsync("$stream_by_category", credentials).GetAwaiter().GetResult();
                    manager.DisableAsync("$streams", credentials).GetAwaiter().GetResult();
                });

                return connection;
            }).AsImplementedInterfaces()
            .SingleInstance();

            // IsSubclassOf matches subclasses of AggregateBase at any depth but not AggregateBase
            // itself, and each match is closed into its own AggregateSnapshot<T> type.
            var allAggregates = allAssemblies.SelectMany(item => item.GetTypes()).Where(item => item.IsSubclassOf(typeof(AggregateBase)));

            foreach (var aggregateType in allAggregates)
            {
                var snapshotWorkerType = typeof(AggregateSnapshot<>).MakeGenericType(aggregateType);

                // Registering the worker as IHostedService as well as under its interfaces lets
                // the host start one snapshot worker per aggregate type.
                builder.RegisterType(snapshotWorkerType)
                    .AsImplementedInterfaces().As<IHostedService>()
                    .GlobalAutofacRegistrationModifications()
                    .SingleInstance();
            }

            builder.RegisterType<AggregateRepository>().As<IAggregateRepository>()
                .GlobalAutofacRegistrationModifications();

            // With LogOperations set, consumers of IAggregateRepository receive
            // AggregateLogDecorator wrapped around AggregateRepository instead of the repository
            // directly.
            if (eventStoreSettings.LogOperations)
                builder.RegisterDecorator<AggregateLogDecorator, IAggregateRepository>();

            builder.RegisterType<StreamRepository>().As<IStreamRepository>()
               .GlobalAutofacRegistrationModifications();

            builder.RegisterType<ExportAggregate>().As<IExportAggregate>()
               .GlobalAutofacRegistrationModifications();

            builder.RegisterType<ImportAggregate>().As<IImportAggregate>()
               .GlobalAutofacRegistrationModifications();
        }

        /// <summary>
        /// Attaches handlers to the connection's five lifecycle events: Closed logs a warning,
        /// Disconnected and ErrorOccurred log errors, and Reconnecting and Connected log
        /// information.
        /// </summary>
        private static void AddLoggingOfEventsToConnection(IEventStoreConnection connection, ILogger<EventstoreModule> logger)
        {
            connection.Closed += (_, args) => logger.LogWarning("Connection to {Name} Database closed. Reason {Reason}", args.Connection.ConnectionName, args.Reason);
            connection.Disconnected += (_, args) => logger.LogError("{Name} disconnected from RemoteEndPoint:{RemoteEndPoint}", args.Connection.ConnectionName, args.RemoteEndPoint);
            connection.ErrorOccurred += (_, args) => logger.LogError(args.Exception, "Error occured in RenneTraConnection {Name}", args.Connection.ConnectionName);
            connection.Reconnecting += (_, args) => logger.LogInformation("Reconnecting EventStore {Name}...", args.Connection.ConnectionName);
            connection.Connected += (_, args) => logger.LogInformation("EventStore {Name} connected to RemoteEndPoint:{RemoteEndPoint}", args.Connection.ConnectionName, args.RemoteEndPoint);
        }
    }
}
