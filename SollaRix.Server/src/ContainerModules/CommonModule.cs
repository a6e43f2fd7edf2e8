/*
 * Builds the server's Autofac registrations: settings objects bound from configuration sections,
 * handlers and process managers, subscriptions, query handlers, stream storage, live dispatchers,
 * hosted services and Quartz jobs. Most handler families are found by scanning the executing
 * assembly and the assemblies it references directly, then wrapped in decorator chains so that
 * callers resolving the plain service interface get the decorated handler. Command handlers use
 * Autofac's ordered decorators. Stream, paged-query and single-query handlers are first registered
 * under a key, and the decorators resolve that key and expose the unkeyed service. Two settings
 * objects are bound while Load runs because later registrations read them: one decides the command
 * decorator chain and one supplies the import folder.
 */
using Autofac;
using Autofac.Core;
using Autofac.Extras.Quartz;
using Autofac.Features.Decorators;
using Autofac.Features.Scanning;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.Channels;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Saga.ExperimentLiveData;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Streams;
using SollaRix.Server.Contract.Infrastructure.Streams.LiveData.Data;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Infrastructure.Tools;
using SollaRix.Server.Contract.Infrastructure.Tools.CreateTools;
using SollaRix.Server.Extensions;
using SollaRix.Server.Handlers;
using SollaRix.Server.PatTester;
using SollaRix.Server.Readmodel.Queries.StreamData.Chunk;
using SollaRix.Server.Readmodel.Subscriptions.AggregateSubscriptions;
using SollaRix.Server.Readmodel.Subscriptions.StreamSubscriptions;
using SollaRix.Server.Services.Contexts.DeviceContext.ProcessManagers.ResetChannels;
using SollaRix.Server.Services.Contexts.DeviceContext.ProcessManagers.RestartDevice;
using SollaRix.Server.Services.Contexts.DeviceContext.Queries.Channels;
using SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.AddGraphtoGraphColumn;
using SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.AddGraphToMeasurement;
using SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.CreateCellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.CreateTestCellInExperiments;
using SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.DeleteComposerFromExperiments;
using SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.LinkGraphToGraphColumn;
using SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.SelectGraphColumnTemplate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentExecutions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentLiveData;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.SeriesExecution;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.StreamLogExecutions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Streams.Logs;
using SollaRix.Server.Services.Contexts.SystemContext.Handlers.FactoryReset;
using SollaRix.Server.Services.Contexts.SystemContext.Handlers.ServerRestart;
using SollaRix.Server.Services.Contexts.SystemContext.Handlers.ServerUpdate;
using SollaRix.Server.Services.Contexts.SystemContext.ProcessManagers.ImportProcess;
using SollaRix.Server.Services.Contexts.SystemContext.Services.FactoryReset;
using SollaRix.Server.Services.Contexts.SystemContext.Services.Network;
using SollaRix.Server.Services.Contexts.SystemContext.Services.ScriptRunners;
using SollaRix.Server.Services.Contexts.SystemContext.Services.ServerRestart;
using SollaRix.Server.Services.Contexts.SystemContext.Services.ServerUpdate;
using SollaRix.Server.Settings;
using SollaRix.Server.Tools;
using SollaRix.Server.Tools.AutofacTools;
using FluentValidation;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Quartz;
using System.Collections;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Reflection;
using ServerAdminSettings = SollaRix.Server.Settings.ServerAdminSettings;
using KeyedService = Autofac.Core.KeyedService;
using SollaRix.Server.Contract.Connections.Query.Statistics.Collector.Messages;

namespace SollaRix.Server.ContainerModules
{
    /// <summary>
    /// Autofac module that the container builder loads. It only adds registrations and keeps no
    /// state between calls.
    /// </summary>
    public class CommonModule : Autofac.Module
    {
        /// <summary>
        /// Everything is registered in one pass. Where keyed decorators are used, a decorator must
        /// name the same key under which the inner handler was registered, or the unkeyed service
        /// stays unregistered.
        /// </summary>
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            builder.RegisterType<SlowDownInterceptor>();

            // Bound eagerly, unlike the lazily bound settings below, because
            // PersistSuccessfulCommands is read further down to choose the command decorators.
            var commonSettings = new CommonSettings();
            App.Configuration.GetSection("Common").Bind(commonSettings);

            // The lambda returns the object bound above, so every consumer shares that one
            // instance and sees the values as they were when Load ran.
            builder.Register((_) => commonSettings).AsSelf().SingleInstance();

            var sagaSettings = new SagaSettings();
            App.Configuration.GetSection("Saga").Bind(sagaSettings);

            builder.Register((_) => sagaSettings).AsSelf().SingleInstance();

            // Bound eagerly because ImportFolder is passed as a constructor parameter to
            // CreateReaderFromFileSystem later in this method.
            var importSettings = new ImportSettings();
            App.Configuration.GetSection("Import").Bind(importSettings);

            builder.Register((_) => importSettings).AsSelf().SingleInstance();

            // Binding happens inside the lambda, so the configuration is read on first resolve
            // rather than at module load; SingleInstance then keeps that first result.
            builder.Register((_) =>
            {
                var resultViewSettings = new ComposerScriptExportSettings();
                App.Configuration.GetSection("ComposerScriptExport").Bind(resultViewSettings);

                return resultViewSettings;
            }).As<IComposerScriptExportSettings>().GlobalAutofacRegistrationModifications().SingleInstance();

            /* Adding all loaded referenced Assemblies so that the scan for ClosedTypes of IStreamHandler also 
             * takes types from SollaRix.Server.Contract  into account */

            var assemblies = Assembly.GetExecutingAssembly()
                .GetReferencedAssemblies()
                .Select(Assembly.Load)
                .ToList();
            // GetReferencedAssemblies lists only direct references, so the executing assembly is
            // added explicitly and becomes the last entry of the scan set used by every
            // RegisterAssemblyTypes call below.
            assemblies.Add(Assembly.GetExecutingAssembly());
            var toArray = assemblies.ToArray();

            builder.Register((_) =>
            {
                var controllerSshAdminSettings = new ControllerSshAdminSettings();
                App.Configuration.GetSection("ControllerSshAdmin").Bind(controllerSshAdminSettings);

                return controllerSshAdminSettings;
            }).As<IControllerSshAdminSettings>().GlobalAutofacRegistrationModifications().SingleInstance();

            builder.Register((_) =>
            {
                var serverSettings = new ServerSettings();
                App.Configuration.GetSection("ServerSettings").Bind(serverSettings);

                return serverSettings;
            }).As<IServerSettings>().GlobalAutofacRegistrationModifications().SingleInstance();

            builder.Register((_) =>
            {
                var serverAdminSettings = new ServerAdminSettings();
                App.Configuration.GetSection("ServerAdmin").Bind(serverAdminSettings);

                return serverAdminSettings;
            }).As<IServerAdminSettings>().GlobalAutofacRegistrationModifications().SingleInstance();


           builder.RegisterType<VersionNumber>()
                .As<IVersionNumber>()
                .GlobalAutofacRegistrationModifications()
                .SingleInstance();

            // Built on first resolve. It needs IVersionNumber from the container, so it cannot be
            // bound eagerly like the settings above.
            builder.Register((ctx) =>
            {
                var clientSetupSettings = new ClientSetupSettings();
                App.Configuration.GetSection("ClientSetup").Bind(clientSetupSettings);

                var versionNumber = ctx.Resolve<IVersionNumber>();

                // The host name is read when this factory first runs and is then cached by
                // SingleInstance.
                clientSetupSettings.ServiceHostname = Dns.GetHostName();
                clientSetupSettings.ClientVersion = versionNumber.GetClientVersionNumber();
                
                // Substitutes the client version into the configured placeholder. For example
                // "client-|||CLIENTVERSION|||.zip" with version 1.2.3 becomes "client-1.2.3.zip".
                // A missing placeholder gives an empty ClientZipFile.
                clientSetupSettings.ClientZipFile = (clientSetupSettings.ClientSetupFilePlaceholder ?? "")
                    .Replace("|||CLIENTVERSION|||", clientSetupSettings.ClientVersion!.ToString());

                return clientSetupSettings;
            })
               .As<IClientSetupSettings>()
               .GlobalAutofacRegistrationModifications()
               .SingleInstance();

            builder.RegisterType<ExperimentExecutionCache>()
                .As<IExperimentExecutionCache>()
                .GlobalAutofacRegistrationModifications()
                .SingleInstance();

            // Registers every concrete type implementing a closed IValidator<T> under that
            // interface, so a command's validators are found by their T.
            builder.RegisterAssemblyTypes(toArray)
                .AsClosedTypesOf(typeof(FluentValidation.IValidator<>));
            // Stream handlers are registered only under the "MeasurementHandler" key. The
            // decorator on the next statement resolves that key and is what an unkeyed
            // IHandleStream<T> request returns, so each handler comes back wrapped.
            builder.RegisterAssemblyTypes(toArray)
                .AsClosedTypesOf(typeof(IHandleStream<>), "MeasurementHandler");
            builder.RegisterGenericDecorator(typeof(StreamHandlerTimeSpanDecorator<>),
                    typeof(IHandleStream<>), "MeasurementHandler");

            builder.RegisterType<DynamicHandler>().AsImplementedInterfaces().GlobalAutofacRegistrationModifications().SingleInstance();

            /* Adding the CommandHandlerergebnis Decorations and further decorators */
            builder.RegisterGeneric(typeof(CommandHandler<>)).AsImplementedInterfaces().GlobalAutofacRegistrationModifications();
            // Picks up every scanned type assignable to IHandleDeviceEvent and exposes it under
            // all the interfaces it implements.
            builder.RegisterAssemblyTypes(toArray)
                .Where(t => typeof(IHandleDeviceEvent).IsAssignableFrom(t)).AsImplementedInterfaces()
                .GlobalAutofacRegistrationModifications();

            builder.RegisterType<RestartDeviceManager>().AsImplementedInterfaces().GlobalAutofacRegistrationModifications();


            builder.RegisterType<ResetChannelHandler>().AsImplementedInterfaces().GlobalAutofacRegistrationModifications();
            builder.RegisterType<DeleteComposerFromExperimentManager>().AsImplementedInterfaces().GlobalAutofacRegistrationModifications();
            builder.RegisterType<AddGraphToGraphColumnManager>().AsImplementedInterfaces().GlobalAutofacRegistrationModifications();
            builder.RegisterType<LinkGraphToGraphColumnManager>().AsImplementedInterfaces().GlobalAutofacRegistrationModifications();

            builder.RegisterType<ImportProcessManager>().AsImplementedInterfaces().GlobalAutofacRegistrationModifications();

            builder.RegisterType<CreateCellGroupManager>().AsImplementedInterfaces().GlobalAutofacRegistrationModifications();
            builder.RegisterType<CreateTestCellInExperimentManager>().AsImplementedInterfaces().GlobalAutofacRegistrationModifications();
            builder.RegisterType<ChangeCellGroupNumberOfCellsManager>().AsImplementedInterfaces().GlobalAutofacRegistrationModifications();

            builder.RegisterType<AddGraphToMeasurementManager>().AsImplementedInterfaces().GlobalAutofacRegistrationModifications();
            builder.RegisterType<SelectGraphColumnTemplateManager>().AsImplementedInterfaces().GlobalAutofacRegistrationModifications();
            builder.RegisterType<ServerUpdateHandler>().AsImplementedInterfaces().GlobalAutofacRegistrationModifications();
            builder.RegisterType<FactoryResetHandler>().AsImplementedInterfaces().GlobalAutofacRegistrationModifications();
            builder.RegisterType<ServerRestartHandler>().AsImplementedInterfaces().GlobalAutofacRegistrationModifications();

            // Decorators registered this way wrap in registration order: the first is closest to
            // the handler and the last is outermost. The chain here is log, then cache, then time
            // span, with validation and optionally the persister added around it below.
            builder.RegisterGenericDecorator(typeof(CommandHandlerLogDecorator<>), typeof(IHandleCommand<>));
            builder.RegisterGenericDecorator(typeof(CommandHandlerCacheDecorator<>), typeof(IHandleCommand<>));
            builder.RegisterGenericDecorator(typeof(CommandHandlerTimeSpanDecorator<>), typeof(IHandleCommand<>));

            // Both branches add the validation decorator. When PersistSuccessfulCommands is true,
            // the persister is also registered after validation, so it is the outermost decorator
            // and sees the result of the validated, timed call.
            if (commonSettings.PersistSuccessfulCommands)
            {
                builder.RegisterGenericDecorator(typeof(CommandHandlerValidationDecorator<>), typeof(IHandleCommand<>));
                builder.RegisterGenericDecorator(typeof(CommandHandlerSuccessfulCommandPersister<>),
                    typeof(IHandleCommand<>));
            }
            else builder.RegisterGenericDecorator(typeof(CommandHandlerValidationDecorator<>), typeof(IHandleCommand<>));

            builder.RegisterType<ConnectionMatrixPublisher>().AsImplementedInterfaces().GlobalAutofacRegistrationModifications();

            // Scans for hosted services in namespaces starting with "SollaRix". The null check
            // excludes types without a namespace before StartsWith runs. Each match is a singleton
            // exposed both as its interfaces and as itself, so resolving it either way yields the
            // same instance.
            builder.RegisterAssemblyTypes(toArray)
                // Startup adds StartupHostedService itself; a second instance would run the migrations twice.
                .Where(item => item.Namespace != null && item.Namespace.StartsWith("SollaRix") && item != typeof(Background.StartupHostedService))
                .AssignableTo<IHostedService>()
                .AsImplementedInterfaces().GlobalAutofacRegistrationModifications().AsSelf().SingleInstance();

            // These subscription handlers keep the default lifetime, so every resolve creates a
            // new handler instead of sharing one.
            builder.RegisterType<CatchupSubscriptionHandler>().As<ICatchupSubscriptionHandler>().GlobalAutofacRegistrationModifications();
            builder.RegisterType<VolatileSubscriptionHandler>().As<IVolatileSubscriptionHandler>().GlobalAutofacRegistrationModifications();
            builder.RegisterType<StreamCatchupSubscription>().As<IStreamCatchupSubscriptionHandler>().GlobalAutofacRegistrationModifications();
            builder.RegisterType<StreamVolatileSubscription>().As<IStreamVolatileSubscriptionHandler>().GlobalAutofacRegistrationModifications();

            /* Paged Query Handlers */
            builder.RegisterAssemblyTypes(toArray)
                .As(type => type.GetInterfaces()
                    .Where(interfaceType => interfaceType.IsClosedTypeOf(typeof(IHandlePagedQuery<,>)))
                    .Select(interfaceType => new KeyedService("PagedQueries", interfaceType)));

            // Wraps the keyed paged handlers. With no target key it provides the unkeyed service,
            // so consumers get the time-span decorator around the handler.
            builder.RegisterGenericDecorator(typeof(PagedQueryHandlerTimespanDecorator<,>),
                typeof(IHandlePagedQuery<,>), "PagedQueries");

            /* Single Query Handlers */
            builder.RegisterAssemblyTypes(toArray)
                .As(type => type.GetInterfaces()
                    .Where(interfaceType => interfaceType.IsClosedTypeOf(typeof(IHandleSingleQuery<,>)))
                    .Select(interfaceType => new KeyedService("SingleQueries", interfaceType)));

            // One concurrent dictionary, shared as a singleton, serves every consumer of
            // IDictionary<ChannelKey, Channel>, so all of them read and write the same channel
            // map.
            builder.RegisterType<ConcurrentDictionary<ChannelKey, Channel>>()
                .As<IDictionary<ChannelKey, Channel>>().GlobalAutofacRegistrationModifications().SingleInstance();

            // First stage: takes "SingleQueries" handlers and publishes the cache decorator under
            // "SingleQueryCache". That key is an intermediate and is not the service that
            // consumers ask for.
            builder.RegisterGenericDecorator(typeof(SingleQueryHandlerCacheDecorator<,>),
                typeof(IHandleSingleQuery<,>), "SingleQueries", "SingleQueryCache");
            // Second stage: wraps the "SingleQueryCache" result and registers it unkeyed, so a
            // resolved single query handler is time span, then cache, then the real handler.
            builder.RegisterGenericDecorator(typeof(SingleQueryHandlerTimespanDecorator<,>),
                typeof(IHandleSingleQuery<,>), "SingleQueryCache");


            builder.RegisterType<MongoStreamChunkWriter>().As<IStreamChunkWriter>().GlobalAutofacRegistrationModifications();
            builder.RegisterType<MongoStreamChunkReader>().As<IStreamChunkReader>().GlobalAutofacRegistrationModifications();
            // Each closed dispatcher type is its own singleton, so connection-matrix and
            // script-progress live data use two separate dispatcher instances.
            builder.RegisterType<ExperimentLiveDispatcher<ConnectionMatrixLiveData>>().As<
                ILiveDispatcher<ConnectionMatrixLiveData, ExperimentLiveDispatcherKey>>().GlobalAutofacRegistrationModifications().SingleInstance();
            builder.RegisterType<ExperimentLiveDispatcher<ScriptProgressLiveData>>().As<
                ILiveDispatcher<ScriptProgressLiveData, ExperimentLiveDispatcherKey>>().GlobalAutofacRegistrationModifications().SingleInstance();

            // The folder value is captured from importSettings when Load runs. Configuration
            // changes after startup do not reach readers created later.
            builder.RegisterGeneric(typeof(CreateReaderFromFileSystem<>))
                .WithParameter("folder", importSettings.ImportFolder).AsImplementedInterfaces()
                .GlobalAutofacRegistrationModifications();

            // The Quartz factory module creates jobs from the container, so the IJob types scanned
            // next must be registered for their dependencies to resolve.
            builder.RegisterModule(new QuartzAutofacFactoryModule());
            // With no As clause, each job type is registered as itself, which is what the job
            // factory resolves by concrete type.
            builder.RegisterAssemblyTypes(toArray)
                .Where(x => typeof(IJob).IsAssignableFrom(x));

            // Series execution processors are created through this factory from a
            // SeriesExecutionProcessorConfig and are not registered directly.
            builder.RegisterType<SeriesExecutionProcessorFactory>()
                .As<IFactory<SeriesExecutionProcessor, SeriesExecutionProcessorConfig>>()
                .GlobalAutofacRegistrationModifications();
            builder.RegisterType<HostServerUpdater>().As<IServerUpdater>().GlobalAutofacRegistrationModifications();
            builder.RegisterType<HostScriptRunner>().As<IHostScriptRunner>().GlobalAutofacRegistrationModifications();

            builder.RegisterType<FactoryReset>().As<IFactoryReset>().GlobalAutofacRegistrationModifications();
            builder.RegisterType<ServerRestart>().As<IServerRestart>().GlobalAutofacRegistrationModifications();
            builder.RegisterType<GarbageCollectorCaller>().AsImplementedInterfaces().GlobalAutofacRegistrationModifications();

            builder.RegisterType<StreamLogExecutionLastErrorWriterFactory>().AsImplementedInterfaces().GlobalAutofacRegistrationModifications();
            builder.RegisterType<StreamLogExecutionWriterFactory>().AsImplementedInterfaces().GlobalAutofacRegistrationModifications();
            // The open generic lets a StreamLogHandler be closed over any type argument on request
            // and exposed under all its implemented interfaces.
            builder.RegisterGeneric(typeof(StreamLogHandler<>))
                .AsImplementedInterfaces()
                .GlobalAutofacRegistrationModifications();
            // Registered with default instance-per-dependency lifetime under all implemented
            // interfaces.
            builder.RegisterType<NetworkService>().AsImplementedInterfaces();
        }
    }
}
