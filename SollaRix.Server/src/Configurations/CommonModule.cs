using Autofac;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Notifications;
using SollaRix.Server.Settings;
using SollaRix.Server.Tools.Configurations;
using SollaRix.Server.Tools.Tracing;

namespace SollaRix.Server.Configurations;

/// <summary>
/// Autofac module for registering common services and infrastructure
/// Including settings, notifications and tracing
/// </summary>
public class CommonModule : Module
{
    /// <summary>
    /// Registers all common services and infrastructure
    /// </summary>
    protected override void Load(ContainerBuilder builder)
    {
        base.Load(builder);

        // Each settings type is bound to configuration and exposed only through its interfaces, so
        // consumers must depend on the interface, not the concrete class.
        builder.RegisterConfiguration<ServerSettings>()
            .AsImplementedInterfaces();
        builder.RegisterConfiguration<ServerAdminSettings>()
            .AsImplementedInterfaces();

        builder.RegisterType<NotificationService>()
            .AsImplementedInterfaces()
            .SingleInstance();

        builder.RegisterType<SubscriptionFactory>()
            .AsImplementedInterfaces()
            .SingleInstance();

        // Exposed only as its own type, so consumers must request NotificationSharedScheduler
        // directly; one instance is shared by every caller.
        builder.RegisterType<NotificationSharedScheduler>()
            .AsSelf()
            .SingleInstance();

        // Register TraceInterceptor as transient to ensure proper instantiation per decorated service
        builder.RegisterType<TraceInterceptor>();
    }
}
