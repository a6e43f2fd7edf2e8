/*
 * Builds the daemon's application-wide Autofac registrations. These cover settings objects bound
 * from configuration sections, shared actors, collections and factories, short-lived helpers, and
 * the LiteDB database. Load calls InitSettings first, then registers services in groups. The
 * database registration resolves DatabaseSettings on first use and picks either an in-memory
 * stream or a file on disk. The caller passes RecordSettings to the constructor instead of having
 * it read from configuration.
 */
using Autofac;
using NorraVio.Board.FirmwareUpdate;
using NorraVio.Board.Messages;
using NorraVio.Device.Connections.Usb;
using NorraVio.Extensions;
using NorraVio.Server;
using NorraVio.Settings;
using NorraVio.Status;
using LiteDB;
using Microsoft.Extensions.Logging;
using NorraVio.Board.Settings;
using NorraVio.Board.Decoders;
using NorraVio.Controller.Collections;
using NorraVio.Core.Extensions;
using NorraVio.Device;
using NorraVio.HardwareMonitor.Bash;
using NorraVio.Infrastructure;
using NorraVio.Infrastructure.Tools;
using NorraVio.Maintenance;
using NorraVio.Persistance;
using NorraVio.Scripts;
using NorraVio.Scripts.Factories;
using NorraVio.Scripts.Messages;
using NorraVio.Tools;
using NorraVio.Worker.ChannelMessages;
using System;
using Microsoft.Extensions.Configuration;
using NorraVio.Core.Settings;

namespace NorraVio.ContainerModules;

public class CommonModule : Module
{
    /// <summary>
    /// Supplied by whoever constructs the module; InitSettings registers this exact object, so
    /// every consumer shares the caller's instance.
    /// </summary>
    private readonly RecordSettings _recordSettings;

    public CommonModule(RecordSettings recordSettings)
    {
        _recordSettings = recordSettings;
    }

    protected override void Load(ContainerBuilder builder)
    {
        base.Load(builder);

        //Settings
        InitSettings(builder);

        //Application
        builder.RegisterType<Cli>();
        // Registrations with no lifetime call, like Cli and this interceptor, use Autofac's
        // default, so each resolve creates a new instance.
        builder.RegisterType<PerformanceTracingInterceptor>();
        builder.RegisterType<InputOutputMetrics>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<StartId>().AsSelf().SingleInstance();
        builder.RegisterType<ConnectionDetection>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<Discovery>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<VersionNumberRepository>().As<IVersionNumberRepository>();
        builder.RegisterType<BashExecuteViaProcess>().As<IBashExecute>();
        builder.RegisterType<GarbageCollectorCaller>().AsImplementedInterfaces();
        builder.RegisterType<DeviceInfoService>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<NameAddress>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<StatusService>().As<IStatusService>();

        // No lifetime is given, so each consumer gets its own executor.
        builder.RegisterType<BashToChannelExecute>().AsImplementedInterfaces();
        
        //IoC
        builder.RegisterType<ControllerActor>().AsSelf().SingleInstance();
        builder.RegisterType<BoardCollection>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<TemperatureControllerCollection>().AsImplementedInterfaces().SingleInstance();

        //Scripts
        builder.RegisterType<ScriptActorScheduler>().AsSelf().SingleInstance();
        // Each resolve of ScriptActor creates a new actor, while the scheduler above and the
        // manager below are shared singletons.
        builder.RegisterType<ScriptActor>().AsSelf().InstancePerDependency();
        builder.RegisterType<ScriptActorManager>().AsImplementedInterfaces().SingleInstance();
        

        //Maintenance
        builder.RegisterType<MaintenanceActor>().AsSelf().SingleInstance();

        //Factories
        builder.RegisterType<WorkerBoardFactory>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<ScriptWorkFactory>().AsImplementedInterfaces().SingleInstance();


        builder.RegisterType<BoardMessageDecoder>().AsImplementedInterfaces().SingleInstance();

        //Worker
        builder.RegisterType<MessageService>().AsImplementedInterfaces().SingleInstance();

        builder.RegisterType<LiteDbDataRepository>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<LiteDbServerRepository>().AsImplementedInterfaces().SingleInstance();

        builder.RegisterType<ServerManager>().AsImplementedInterfaces().SingleInstance();

        // The factory runs once, on first resolve, because of SingleInstance, so settings problems
        // surface then and not when the container is built.
        builder.Register(context =>
        {
            var settings = context.Resolve<DatabaseSettings>();
            if (settings.InMemory)
            {
                // In-memory mode returns before the filename and directory checks, so those
                // settings may be empty here; data lasts only as long as the container holds this
                // database.
                var memoryStream = new MemoryStream();
                return new LiteDatabase(memoryStream);
            }

            // A blank or whitespace-only value throws during resolution, which fails whatever
            // component first needs the database.
            if (string.IsNullOrWhiteSpace(settings.DatabaseFilename))
                throw new Exception("DatabaseFilename must not be empty in the settings");
            if (string.IsNullOrWhiteSpace(settings.DatabaseDirectory))
                throw new Exception("DatabaseDirectory must not be empty in the settings");

            // CreateDirectory also creates any missing parent directories.
            if (!Directory.Exists(settings.DatabaseDirectory))
                Directory.CreateDirectory(settings.DatabaseDirectory);

            // For example, directory "data" and filename "app.db" give "data/app.db", which
            // GetFullPath resolves against the process's current working directory.
            var path = settings.DatabaseDirectory + "/" + settings.DatabaseFilename;
            var filename = Path.GetFullPath(path);
            return new LiteDatabase(filename);
        }).SingleInstance().AsSelf();

        // Program.InMemoryLogs is read when first resolved; later resolves return that same object
        // because of SingleInstance.
        builder.Register(_ => Program.InMemoryLogs).SingleInstance();
    }

    private void InitSettings(ContainerBuilder builder)
    {
        // Each settings factory creates a fresh object, binds one named configuration section onto
        // it, and is a singleton, so configuration is read once per container and later changes
        // are not seen.
        builder.Register(item =>
        {
            var configuration = item.Resolve<IConfiguration>();
            var settings = new FirmwareSettings();
            configuration.GetSection("Firmware").Bind(settings);
            return settings;
        }).SingleInstance().AsSelf();
        
        builder.RegisterInstance(_recordSettings).SingleInstance().AsSelf();

        builder.Register(item =>
        {
            var configuration = item.Resolve<IConfiguration>();
            var settings = new VersionSettings();
            configuration.GetSection("VersionSettings").Bind(settings);
            return settings;
        }).SingleInstance().AsSelf();

        // The factory is held in a named Func before registration, but it behaves like the inline
        // lambdas around it.
        var heartbeatSettings = new Func<IComponentContext, HeartbeatSettings>(item =>
        {
            var configuration = item.Resolve<IConfiguration>();
            var settings = new HeartbeatSettings();
            configuration.GetSection("HeartbeatSettings").Bind(settings);
            return settings;
        });
        
        builder.Register(heartbeatSettings).SingleInstance().AsSelf();

        builder.Register(item =>
        {
            var configuration = item.Resolve<IConfiguration>();
            var settings = new SimulatedChannels();
            configuration.GetSection("SimulatedChannels").Bind(settings);
            // Registered both as itself and as its interfaces, so consumers can depend on either
            // type and still share one instance.
            return settings;
        }).AsSelf().AsImplementedInterfaces().SingleInstance();

        builder.RegisterConfiguration<SimulatedTemperatureControllers>(null);
        
        builder.Register(item =>
        {
            var configuration = item.Resolve<IConfiguration>();
            var settings = new RateLimitSettings();
            configuration.GetSection("RateLimit").Bind(settings);
            return settings;
        }).AsSelf().SingleInstance();
        
        // Resolved by the LiteDatabase factory in Load; the in-memory flag and path fields come
        // from the "DatabaseSettings" section.
        builder.Register(item =>
        {
            var configuration = item.Resolve<IConfiguration>();
            var settings = new DatabaseSettings();
            configuration.GetSection("DatabaseSettings").Bind(settings);
            return settings;
        }).AsSelf().AsImplementedInterfaces().SingleInstance();
    }
}
