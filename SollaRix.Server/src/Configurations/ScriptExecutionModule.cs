/*
 * Registers the script-execution side of measurements: export settings, data-view and execution
 * services, their repositories, the data collectors, the scheduler and the stream actor, mostly as
 * container-wide singletons. Commands are checked through five validator-collection classes. Each
 * collection reports the validator classes it needs through a static GetRequiredValidatorTypes,
 * and the loops register those classes by their own type so the container can build them.
 * Separately, the assembly scan exposes validators through their IValidator<T> interfaces.
 */
#nullable enable
using Autofac;
using SollaRix.Server.Configurations.Settings;
using SollaRix.Server.Domain.Measurements;
using SollaRix.Server.Domain.Measurements.DataCollectors;
using SollaRix.Server.Domain.Measurements.DataCollectors.Scheduler;
using SollaRix.Server.Domain.Measurements.DataViews.Services;
using SollaRix.Server.Domain.Measurements.Exports;
using SollaRix.Server.Domain.Measurements.Streams;
using SollaRix.Server.Domain.Measurements.Validators;
using SollaRix.Server.Infrastructure.Postgresql.ScriptExecutions;
using SollaRix.Server.Tools.Configurations;
using SollaRix.Server.Tools.Tracing;
using FluentValidation;

namespace SollaRix.Server.Configurations;

public class ScriptExecutionModule : Autofac.Module
{
    protected override void Load(ContainerBuilder builder)
    {
        base.Load(builder);
        // Export settings are bound from configuration and exposed through the interfaces
        // ExportSettings implements.
        builder.RegisterConfiguration<ExportSettings>().AsImplementedInterfaces();
        builder.RegisterType<DataViewService>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<ScriptExecutionService>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<ScriptExecutionScreenshotService>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<ScriptExecutionStreamService>().AsImplementedInterfaces().SingleInstance();
        // In this module only this repository and DataViewRepository get
        // EnableTraceTimeForThisInterface.
        builder.RegisterType<ScriptExecutionRepository>().AsImplementedInterfaces().SingleInstance().EnableTraceTimeForThisInterface();
        builder.RegisterType<ScriptExecutionScriptRepository>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<ScriptExecutionTestCellRepository>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<ScriptExecutionOutputRepository>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<DataViewRepository>().AsImplementedInterfaces().SingleInstance().EnableTraceTimeForThisInterface();
        builder.RegisterType<ScriptDataCollector>().AsImplementedInterfaces().SingleInstance();
        // Unlike the registrations around it, this collector has no lifetime set and is registered
        // by its own type, so each resolve gives a fresh instance.
        builder.RegisterType<ScriptDataCollectorForScriptExecution>();
        builder.RegisterType<ScriptDataCollectorService>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<ScriptExecutionStreamActor>().AsImplementedInterfaces().SingleInstance();
        // OutputManager and the scheduler are registered only as themselves, so consumers depend
        // on the concrete classes, and each is one shared instance.
        builder.RegisterType<OutputManager>().SingleInstance();
        builder.RegisterType<ScriptDataCollectorScheduler>().SingleInstance();

        //register all classes of IValidator<T>
        builder.RegisterAssemblyTypes(typeof(ScriptExecutionService).Assembly).
                                                                            AsClosedTypesOf(typeof(IValidator<>)).
                                                                            AsImplementedInterfaces().
                                                                            SingleInstance();

        //validators for each command type
        builder.RegisterType<DataViewCommandValidatorCollection>().
                AsSelf().
                SingleInstance();

        // Each validator collection is resolved by its own class and kept as one instance for the
        // life of the container.
        builder.RegisterType<ScriptExecutionCommandValidatorCollection>().
                AsSelf().
                SingleInstance();
        builder.RegisterType<SaveScreenshotCommandValidatorCollection>().
                AsSelf().
                SingleInstance();

        builder.RegisterType<ReexportScriptExecutionsCommandValidatorCollection>().
                AsSelf().
                SingleInstance();

        builder.RegisterType<RestartScriptExecutionsCommandValidatorCollection>().
                AsSelf().
                SingleInstance();

        //register all required validators
        foreach (var type in DataViewCommandValidatorCollection.GetRequiredValidatorTypes())
        {
            // Registering each required validator AsSelf lets the container inject it by its
            // concrete class. The scan above exposes validators only by interface, so without
            // these loops such a dependency would fail to resolve. A type returned by two
            // collections is registered twice, and by default Autofac resolves the later
            // registration.
            builder.RegisterType(type).AsSelf().SingleInstance();
        }

        foreach (var type in ScriptExecutionCommandValidatorCollection.GetRequiredValidatorTypes())
        {
            builder.RegisterType(type).AsSelf().SingleInstance();
        }

        foreach (var type in SaveScreenshotCommandValidatorCollection.GetRequiredValidatorTypes())
        {
            builder.RegisterType(type).AsSelf().SingleInstance();
        }

        foreach (var type in ReexportScriptExecutionsCommandValidatorCollection.GetRequiredValidatorTypes())
        {
            builder.RegisterType(type).AsSelf().SingleInstance();
        }

        foreach (var type in RestartScriptExecutionsCommandValidatorCollection.GetRequiredValidatorTypes())
        {
            builder.RegisterType(type).AsSelf().SingleInstance();
        }

        //register subscription factory
        builder.RegisterType<ScriptExecutionStreamSubscriptionFactory>()
               .As<IScriptExecutionStreamSubscriptionFactory>()
               .SingleInstance();
    }
}
