/*
 * Registers the integration services and documentation providers, plus the FluentValidation
 * validators and command handlers found by scanning the assembly that holds
 * ExperimentIntegrationService, all as container-wide singletons. Autofac runs Load when the
 * module is added to a ContainerBuilder. Most services are exposed only through their interfaces,
 * so consumers must depend on those interfaces and not on the concrete classes.
 */
#nullable enable
using Autofac;
using SollaRix.Server.Controllers.Helpers;
using SollaRix.Server.Domain.Integrations.Integration;
using FluentValidation;

namespace SollaRix.Server.Configurations;

public class IntegrationModule : Autofac.Module
{
    protected override void Load(ContainerBuilder builder)
    {
        base.Load(builder);
        // AsImplementedInterfaces exposes the type only under its interfaces, so resolving the
        // concrete class fails. SingleInstance shares one instance across the container, so these
        // services are used concurrently by all callers.
        builder.RegisterType<ExperimentIntegrationService>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<ScriptIntegrationService>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<ControllerIntegrationService>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<TestCellIntegrationService>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<ExportIntegrationService>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<ScriptExecutionIntegrationService>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<BackgroundJobIntegrationService>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<TemperatureControllerIntegrationService>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<DocumentationIntegrationService>().AsImplementedInterfaces().SingleInstance();
        // These two providers are exposed under one named interface each, so any other interface
        // they implement cannot be resolved from the container.
        builder.RegisterType<DocumentationTocProvider>().As<IDocumentationTocProvider>().SingleInstance();
        builder.RegisterType<IntegrationApiDocumentationProvider>().As<IIntegrationApiDocumentationProvider>().SingleInstance();
        // The scans below cover the same assembly as ExperimentIntegrationService. A validator or
        // handler added there is picked up as a singleton without a line here, so it must hold no
        // per-request state.
        builder.RegisterType<IntegrationApiDocumentationService>().AsImplementedInterfaces().SingleInstance();

        //register all classes of IValidator<T>
        builder.RegisterAssemblyTypes(typeof(ExperimentIntegrationService).Assembly).
                                                                                       AsClosedTypesOf(typeof(IValidator<>)).
                                                                                       AsImplementedInterfaces().
                                                                                       SingleInstance();

        //register all classes of ICommandHandler<T>
        builder.RegisterAssemblyTypes(typeof(ExperimentIntegrationService).Assembly).
                                                                                       AsClosedTypesOf(typeof(Commands.ICommandHandler<>)).
                                                                                       AsImplementedInterfaces().
                                                                                       SingleInstance();
    }
}
