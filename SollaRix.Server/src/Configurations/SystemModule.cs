/*
 * Autofac module that wires the system-administration services: restart, factory reset, script
 * runners, updates, logging, exports, backups, certificates, statistics and database maintenance.
 * Most services are exposed through their interfaces. Those marked SingleInstance share one object
 * for the container's lifetime, and the rest get a new object on each resolve. The two background
 * operations, the certificate store, the registry service and Cli are registered only as their own
 * types, so they must be resolved by class.
 */
using Autofac;
using SollaRix.Server.Utils.Certificates;
using SollaRix.Server.Domain.Systems.Backup;
using SollaRix.Server.Domain.Systems.Certificates;
using SollaRix.Server.Domain.Systems.Certificates.Settings;
using SollaRix.Server.Domain.Systems.Contract.Settings;
using SollaRix.Server.Domain.Systems.Databases;
using SollaRix.Server.Domain.Systems.Exports;
using SollaRix.Server.Domain.Systems.FactoryReset;
using SollaRix.Server.Domain.Systems.Logging;
using SollaRix.Server.Domain.Systems.Logs;
using SollaRix.Server.Domain.Systems.MaintenanceTasks;
using SollaRix.Server.Domain.Systems.ScriptRunner;
using SollaRix.Server.Domain.Systems.ServerRestart;
using SollaRix.Server.Domain.Systems.ServerUpdate;
using SollaRix.Server.Domain.Systems.Statistics;
using SollaRix.Server.Domain.Systems.Versions;
using SollaRix.Server.Infrastructure.Postgresql;
using SollaRix.Server.Infrastructure.Postgresql.Statistics;
using SollaRix.Server.Tools.Configurations;
using SollaRix.Server.Utils.Server.Regestries;
using SollaRix.Server.Utils.Server.SSHScriptRunner;

namespace SollaRix.Server.Configurations;

public class SystemModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        base.Load(builder);
        builder
            .RegisterType<ServerRestartService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;
        builder
            .RegisterType<FactoryResetService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;
        builder
            .RegisterType<HostScriptRunner>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;
        // There is no SingleInstance here, so every resolve builds a new VersionNumbers; the same
        // holds for SSHServerUpdater, ExportService and DatabaseBackup.
        builder
            .RegisterType<VersionNumbers>()
            .AsImplementedInterfaces()
            ;
        builder
            .RegisterType<SSHServerUpdater>()
            .AsImplementedInterfaces()
            ;
        // A lambda is used because LoggingService takes App's static log-level getter and setter,
        // which the container can't supply by itself.
        builder
            .Register(context =>
            {
                var settings = context.Resolve<IServerSettings>();
                // Autofac supplies this Func as a factory that resolves a new ISSHRunner for each
                // config passed in, since UtilsModule registers SSHRunner without SingleInstance.
                var sshServerInfoFactory = context.Resolve<Func<SSHRunnerConfig, ISSHRunner>>();
                var adminSettings = context.Resolve<IServerAdminSettings>();
                return new LoggingService(settings, App.GetLogLevelFunc, App.SetLogLevelFunc, sshServerInfoFactory, adminSettings);
            })
            .AsImplementedInterfaces()
            .SingleInstance()
            ;
        builder
            .RegisterType<LogFilePathFactory>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;
        builder
            .RegisterType<ExportService>()
            .AsImplementedInterfaces()
            ;
        builder
            .RegisterType<DatabaseBackup>()
            .AsImplementedInterfaces()
            ;
        builder
            .RegisterType<BackgroundJobScheduler>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;
        // Registered without AsImplementedInterfaces or SingleInstance, so only the concrete class
        // resolves, with a new instance each time; the Windows host operation below works the same
        // way.
        builder
            .RegisterType<ScriptOverSshBackgroundOperation>()
            ;
        builder
            .RegisterType<ScriptOnWindowsHostBackgroundOperation>()
            ;
        builder
            .RegisterType<CertificatesService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;
        builder.RegisterConfiguration<CertificateOptions>();
        // Resolved by class only, and shared for the whole container.
        builder
            .RegisterType<CertificateStore>()
            .SingleInstance();
        builder
            .RegisterType<RegistryService>()
            .SingleInstance();
        builder
            .RegisterType<StatisticsManager>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;
        builder
            .RegisterType<StatisticsRepository>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;
        builder
            .RegisterType<StatisticsScheduler>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;
        // Like the statistics services above, this is one shared instance behind its interfaces.
        builder
            .RegisterType<MaintenanceMigration>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;
        builder
           .RegisterType<DatabaseMaintenanceHelper>()
           .AsImplementedInterfaces()
           .SingleInstance()
           ;
        builder
           .RegisterType<DatabaseMaintenanceService>()
           .AsImplementedInterfaces()
           .SingleInstance();
        // Resolved by class only, and shared as a single instance.
        builder
            .RegisterType<Cli>()
            .SingleInstance();
    }
}
