/*
 * Autofac module that wires the temperature controller stack: repositories, runtime factory,
 * manager, schedulers and command validators.
 */
using Autofac;
using SollaRix.Server.Domain.Chambers.Chambers.Runtime;
using SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators;
using SollaRix.Server.Domain.Chambers.Validators;
using SollaRix.Server.Infrastructure.Postgresql.TemperatureController;
using FluentValidation;

namespace SollaRix.Server.Configurations;

public class ChamberModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        base.Load(builder);

        builder.RegisterType<TemperatureControllerRepository>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<TemperatureControlScriptRepository>().AsImplementedInterfaces().SingleInstance();

        builder.RegisterType<RuntimeTemperatureControllerFactory>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<TemperatureControllerManager>().AsImplementedInterfaces().SingleInstance();
        // Without SingleInstance, Autofac builds a new instance for each resolve, unlike the
        // singletons around it.
        builder.RegisterType<BuiltInTemperatureControllerControl>().AsImplementedInterfaces();

        // The shared scheduler is one instance registered only under its own type. Each resolve of
        // TemperatureControllerScheduler gets a fresh instance.
        builder.RegisterType<TemperatureControllerSharedScheduler>().SingleInstance();
        builder.RegisterType<TemperatureControllerScheduler>();

        // Scans the validator's assembly and registers every concrete closed IValidator<>
        // implementation, as a singleton, under its interfaces only.
        builder
            .RegisterAssemblyTypes(typeof(TemperatureControllerSetTemperatureSetPointCommandValidator).Assembly)
            .AsClosedTypesOf(typeof(IValidator<>)).AsImplementedInterfaces().SingleInstance();

        builder.RegisterType<TemperatureControllerCommandValidatorCollection>().AsSelf().SingleInstance();

        // Interface-only registration cannot resolve these types by class, so each type the
        // collection reports as required is also registered under its own concrete type.
        foreach (var requiredValidatorType in TemperatureControllerCommandValidatorCollection.GetRequiredValidatorTypes())
        {
            builder.RegisterType(requiredValidatorType).AsSelf().SingleInstance();
        }
    }
}
