/*
 * Registers the controller runtime, discovery, update and repository services with Autofac, along
 * with FluentValidation validators found by scanning an assembly. Most services are container-wide
 * singletons exposed only through their interfaces, while a few are built anew on every resolve.
 * Validator types named by ControllerCommandValidatorCollection are added by concrete type after
 * the scan so they can be injected directly.
 */
using Autofac;
using SollaRix.Server.Domain.Controller.Dashboard;
using SollaRix.Server.Domain.Controller.Discovery;
using SollaRix.Server.Domain.Controller.Runtime;
using SollaRix.Server.Domain.Controller.Runtime.States.Controller;
using SollaRix.Server.Domain.Controller.Runtime.States.ScriptExecutions;
using SollaRix.Server.Domain.Controller.Settings;
using SollaRix.Server.Domain.Controller.Versions;
using SollaRix.Server.Domain.Controllers.Validators;
using SollaRix.Server.Infrastructure.Controllers.SSDP;
using SollaRix.Server.Infrastructure.Controllers.Updaters.SSH;
using SollaRix.Server.Infrastructure.Postgresql;
using SollaRix.Server.PatTester.Controller.Connections;
using SollaRix.Server.PatTester.Controller.Connections.Simulated;
using SollaRix.Server.Tools.Configurations;

namespace SollaRix.Server.Configurations;

/// <summary>
/// Autofac module for registering controller state machine services
/// Manages runtime controller lifecycles, discovery, and SSDP networking
/// </summary>
public class ControllerModule : Module
{
    /// <summary>
    /// Registers all controller services including state machine components,
    /// SSDP discovery, and dynamic command validators
    /// </summary>
    protected override void Load(ContainerBuilder builder)
    {
        base.Load(builder);

        // Registered only as its own type, with no interfaces, so consumers must depend on
        // ControllerStateMapper itself; the same holds for ScriptExecutionHandler below.
        builder.RegisterType<ControllerStateMapper>()
            .SingleInstance();

        builder.RegisterType<ScriptExecutionHandler>()
            .SingleInstance();

        builder.RegisterType<ControllerManager>()
            .AsImplementedInterfaces()
            .SingleInstance();

        builder.RegisterType<DashboardService>()
            .AsImplementedInterfaces()
            .SingleInstance();

        builder.RegisterType<ControllerDecouplerService>()
            .AsImplementedInterfaces()
            .SingleInstance();

        builder.RegisterType<RuntimeControllerFactory>()
            .AsImplementedInterfaces()
            .SingleInstance();

        builder.RegisterType<DiscoveryManager>()
            .AsImplementedInterfaces()
            .SingleInstance();

        builder.RegisterType<ControllerDiscovery>()
            .AsImplementedInterfaces()
            .SingleInstance();

        builder.RegisterType<ControllerRepository>()
            .AsImplementedInterfaces()
            .SingleInstance();

        builder.RegisterType<ControllerConnectionFactory>()
            .AsImplementedInterfaces()
            .SingleInstance();

        // No SingleInstance here or on the three registrations below, so Autofac builds a new
        // instance on each resolve; a singleton that takes one in its constructor still keeps that
        // one instance for the container's life.
        builder.RegisterType<ControllerVersionNumbers>()
            .AsImplementedInterfaces()
            ;

        builder.RegisterType<SshControllerUpdateExecution>()
            .AsImplementedInterfaces()
            ;
        builder.RegisterType<NetworkService>()
            .AsImplementedInterfaces()
            ;

        builder.RegisterType<ControllerUpdaterService>()
            .AsImplementedInterfaces()
            ;

        builder.RegisterType<ControllerScriptDataStreamScheduler>()
            .SingleInstance();


        // Registered as its own type without SingleInstance, so every resolve of RuntimeController
        // yields a separate object.
        builder.RegisterType<RuntimeController>()
            ;

        builder.RegisterConfiguration<ControllerConnectionSettings>();

        // Every type in the ControllerManager assembly that closes IValidator<T> is exposed as
        // that interface and all its other interfaces, with one shared instance per type.
        builder.RegisterAssemblyTypes(typeof(ControllerManager).Assembly)
            .AsClosedTypesOf(typeof(FluentValidation.IValidator<>))
            .AsImplementedInterfaces().SingleInstance();

        builder.RegisterType<ControllerCommandValidatorCollection>()
            .AsSelf()
            .SingleInstance();

        // Runs while the container is built, so the list comes from a static method; registering
        // each type AsSelf makes it resolvable by its class, and a type also caught by the scan
        // above gets a second, separate singleton.
        var requiredValidators = ControllerCommandValidatorCollection.GetRequiredValidatorTypes();
        foreach (var validatorType in requiredValidators)
        {
            builder.RegisterType(validatorType)
                .AsSelf()
                .SingleInstance();
        }
    }
}
