using Autofac;
using SollaRix.Server.Commands;

namespace SollaRix.Server.Configurations;

/// <summary>
/// Autofac module for registering command and query infrastructure
/// </summary>
public class CommandModule : Module
{
    /// <summary>
    /// Registers the command/query resolvers, executor and context service
    /// </summary>
    protected override void Load(ContainerBuilder builder)
    {
        base.Load(builder);

        // Singletons, so the resolvers and executor below must not depend on per-request or
        // per-scope services, or they would capture the first instance for the whole process
        // lifetime.
        builder.RegisterType<CommandHandlerResolver>()
            .AsImplementedInterfaces()
            .SingleInstance();

        builder.RegisterType<QueryHandlerResolver>()
            .AsImplementedInterfaces()
            .SingleInstance();

        builder.RegisterType<CommandExecutor>()
            .As<ICommandExecutor>()
            .SingleInstance();

        // Registered as all of its interfaces; anything else implementing the same interface and
        // registered later would win the default resolution.
        builder.RegisterType<SystemCommandContextService>()
            .AsImplementedInterfaces()
            .SingleInstance();
    }
}
