/*
 * Registers the device-side services with Autofac: settings bound from configuration, statistics,
 * MQTT and stream connections, the factories for controller connections and controllers, the
 * shared controller collection, discovery, and the event dispatcher and resolver. The two static
 * helpers scan loaded assemblies whose names start with SollaRix for message classes in the
 * DeviceInterface namespaces and turn them into name-to-type maps. The dispatcher gets full names
 * that include closed generic types, while the resolver gets simple names. The scans run when
 * those registrations are resolved, not during Load, so they only see assemblies loaded by then.
 */
using Autofac;
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Connections.Query.Statistics.Collector;
using SollaRix.Server.Contract.Connections.Query.Statistics.Collector.Messages;
using SollaRix.Server.Infrastructure.Controllers.SSDP;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Devices;
using SollaRix.Server.Extensions;
using SollaRix.Server.PatTester;
using SollaRix.Server.PatTester.Controller;
using SollaRix.Server.PatTester.Controller.RenneTra;
using SollaRix.Server.PatTester.Controller.Http.Connection;
using SollaRix.Server.PatTester.Controller.Http.Status;
using SollaRix.Server.PatTester.Controller.SSH;
using SollaRix.Server.PatTester.Statistics;
using SollaRix.Server.Readmodel.Subscriptions.Position;
using RenneTra.Client;
using RenneTra.Client.Mqtt;
using RenneTra.Shared;
using EventStore.ClientAPI;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SollaRix.Server.ContainerModules;

public class DeviceModule : Autofac.Module
{
    protected override void Load(ContainerBuilder builder)
    {
        base.Load(builder);
        // Settings objects are bound once here from App.Configuration and registered as fixed
        // instances, so later configuration changes don't reach them.
        var mc = new MinimumRequiredControllerVersionSetting();
        App.Configuration.GetSection("MinimumRequiredControllerVersion").Bind(mc);
        builder.Register(_ => mc).AsSelf().SingleInstance();
        var mqtt = new ControllerMqttSettings();
        App.Configuration.GetSection("ControllerMqtt").Bind(mqtt);
        builder.Register(_ => mqtt).AsSelf().SingleInstance();
            
        builder.RegisterType<StatisticsCollector>().As<IStatisticsCollector>().GlobalAutofacRegistrationModifications().SingleInstance();
        builder.RegisterType<DeviceStatisticFactory>().As<Contract.IFactory<IDeviceStatistics, DeviceStatisticsConfig>>().GlobalAutofacRegistrationModifications();
        builder.RegisterType<ChannelStatisticsFactory>().As<Contract.IFactory<IChannelStatistics, ChannelStatisticsConfig>>().GlobalAutofacRegistrationModifications();
        builder.RegisterType<ChannelStatistics>().As<IChannelStatistics>().GlobalAutofacRegistrationModifications();

        builder.RegisterType<MqttClientConnection>().As<IMqttClientConnection>().GlobalAutofacRegistrationModifications();
        // Every IMqttClientConnection that is resolved is wrapped in MqttClientConnectionLogger,
        // which receives the inner MqttClientConnection.
        builder.RegisterDecorator<MqttClientConnectionLogger, IMqttClientConnection>(); 

        // This uses the unqualified IFactory rather than Contract.IFactory and, unlike the
        // registrations around it, skips GlobalAutofacRegistrationModifications.
        builder.RegisterType<StreamClientFactory>().As<IFactory<IStreamClient, StreamClientConfig>>();

        builder.RegisterType<RenneTraConnectionFactory>().As<Contract.IFactory<IRenneTraConnection, RenneTraConnectionConfig>>().GlobalAutofacRegistrationModifications();
        builder.RegisterType<RenneTraClientConnectionFactory>().As<Contract.IFactory<IRenneTraClientConnection, RenneTraClientConnectionConfig>>().GlobalAutofacRegistrationModifications();
        builder.RegisterType<ConnectionHttpFactory>().As<Contract.IFactory<IConnectionHttp, ConnectionHttpConfiguration>>().GlobalAutofacRegistrationModifications();
        builder.RegisterType<SshConnectionFactory>().As<Contract.IFactory<Contract.Connections.Update.IControllerUpdater, Contract.Connections.Update.SshConnectionParams>>().GlobalAutofacRegistrationModifications();
        builder.RegisterType<ControllerFactory>().As<Contract.IFactory<IController, ControllerConfiguration>>().GlobalAutofacRegistrationModifications();

        // One shared ControllerCollection instance serves all of its interfaces.
        builder.RegisterType<ControllerCollection>().AsImplementedInterfaces().GlobalAutofacRegistrationModifications().SingleInstance();

        builder.RegisterType<MongoDevicePositionRepository>().As<Contract.Infrastructure.Subscriptions.IDevicePositionRepository>().GlobalAutofacRegistrationModifications();

        // The lambda runs each time Autofac constructs a dispatcher, so the assembly scan is
        // repeated for each construction.
        builder.Register(item =>
        {
            var logger = item.Resolve<ILogger<DeviceModule>>();
            logger.LogTrace("Creating new DeviceEventDispatcher");
            // The Func lets the dispatcher fetch the list of all IHandleDeviceEvent registrations
            // at the moment it calls it, instead of at construction.
            return new DeviceEventDispatcher(
                item.Resolve<ILogger<DeviceEventDispatcher>>(),
                DeviceModule.GetRegisterAbleInterfaceTypes(AppDomain.CurrentDomain.GetAssemblies()),
                item.Resolve<Func<IList<IHandleDeviceEvent>>>()
            );
        }).As<IDeviceEventDispatcher>().GlobalAutofacRegistrationModifications();

        builder.RegisterType<ControllerDiscovery>()
            .AsImplementedInterfaces()
            .GlobalAutofacRegistrationModifications()
            .SingleInstance();

        // The resolver's map is keyed by simple class names with the generic arity marker removed.
        builder.Register(_ => new EventResolver(GetDeviceInterfaceTypes(AppDomain.CurrentDomain.GetAssemblies())))
            .AsImplementedInterfaces()
            .GlobalAutofacRegistrationModifications();

        // Singleton StatisticsCollector
        builder.RegisterType<StatisticsCollector>()
            .AsImplementedInterfaces()
            .SingleInstance();

        builder.RegisterType<StatusHttp>().As<IStatusHttp>().GlobalAutofacRegistrationModifications();
    }

    /// <summary>
    /// Collects the classes from the three DeviceInterface message namespaces, open generic ones
    /// included, and keys them by Name without the `1 suffix, so a generic Envelope`1 becomes
    /// Envelope. Two classes with the same resulting name, across namespaces or assemblies, make
    /// ToDictionary throw.
    /// </summary>
    private static IDictionary<string, Type> GetDeviceInterfaceTypes(IEnumerable<Assembly> assemblies)
    {
        var interfaceTypes = new List<Type>();

        // Only assemblies whose full name starts with "SollaRix" are scanned.
        foreach (var item in assemblies.Where(item => item.FullName?.StartsWith("SollaRix") == true))
        {
            // Assembly.GetTypes throws ReflectionTypeLoadException if any type in the assembly
            // can't be loaded, which fails the whole resolve.
            var types = item.GetTypes()
                .Where(item => item.Namespace != null && item.IsClass && (item.Namespace.EndsWith("Connections.Query.DeviceInterface.ControllerMessages")
                                                || item.Namespace.EndsWith("Connections.Query.DeviceInterface.DeviceChannelLogMessage")
                                                || item.Namespace.EndsWith("Connections.Query.DeviceInterface.DriverMessages")))
                .ToList();

            interfaceTypes.AddRange(types);
        }

        return interfaceTypes.ToDictionary(item => item.Name.Replace("`1", ""), item => item);
    }

    /// <summary>
    /// Builds the map of concrete message types keyed by FullName. It holds the non-generic classes
    /// from the three namespaces plus each generic ControllerMessages class closed over each
    /// payload class from the same assembly.
    /// </summary>
    private static IDictionary<string, Type> GetRegisterAbleInterfaceTypes(IEnumerable<Assembly> assemblies)
    {
        var allRegisterableTypes = new List<Type>();

        foreach (var assembly in assemblies.Where(item => item.FullName?.StartsWith("SollaRix") == true))
        {
            var allMQTTMessages = assembly
                .GetTypes()
                .Where(item => item.Namespace != null && item.IsClass && !item.IsGenericType && (item.Namespace.EndsWith("Connections.Query.DeviceInterface.ControllerMessages")
                    || item.Namespace.EndsWith("Connections.Query.DeviceInterface.DriverMessages")
                    || item.Namespace.EndsWith("Connections.Query.DeviceInterface.DeviceChannelLogMessage")))
                .ToList();

            allRegisterableTypes.AddRange(allMQTTMessages);

            // Payload classes sit in ControllerMessages.Payloads, which none of the EndsWith tests
            // above match, so they enter the map only as type arguments.
            var genericTypes = assembly.GetTypes()
                .Where(item => item.Namespace != null && item.IsClass && item.IsGenericType && item.Namespace.EndsWith("Connections.Query.DeviceInterface.ControllerMessages")).ToList();
            var payloadTypes = assembly.GetTypes()
                .Where(item => item.Namespace != null && item.IsClass && item.Namespace.EndsWith("Connections.Query.DeviceInterface.ControllerMessages.Payloads")).ToList();

            foreach (var key in genericTypes)
            {
                // With 2 generic classes and 3 payload classes this adds 6 closed types.
                // MakeGenericType throws if a generic class takes more than one type argument or a
                // payload breaks its constraints.
                allRegisterableTypes
                    .AddRange(
                        payloadTypes.Select(payloadTyp => key.MakeGenericType(payloadTyp))
                    );
            }
        }

        // The FullName of a closed generic embeds the assembly-qualified names of its arguments,
        // so each pairing gets its own key. Any duplicate key still makes ToDictionary throw.
        var interfaceTypesDictionary = allRegisterableTypes.Where(item => item.FullName is not null)
                                                           .ToDictionary(item => item.FullName!, item => item);
        return interfaceTypesDictionary;
    }
}
