/*
 * Registers the script services and repositories, the Lua simulator scheduler, the validators
 * found by scanning ExportScriptService's assembly, and the script command validator collection.
 * The validator classes that the collection reports as required are also added by their own class,
 * while the scan exposes validators only through their interfaces.
 */
#nullable enable
using Autofac;
using SollaRix.Server.Domain.Scripts.LuaScripts.Simulators;
using SollaRix.Server.Domain.Scripts.Scripts;
using SollaRix.Server.Domain.Scripts.Validators;
using SollaRix.Server.Infrastructure.Postgresql.Scripts;
using SollaRix.Server.Tools.Tracing;
using FluentValidation;

namespace SollaRix.Server.Configurations;

public class ScriptModule : Autofac.Module
{
    protected override void Load(ContainerBuilder builder)
    {
        base.Load(builder);
        builder.RegisterType<ExportScriptService>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<ScriptService>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterType<ScriptRepository>().AsImplementedInterfaces().SingleInstance().EnableTraceTimeForThisInterface();
        builder.RegisterType<ComposerBaseScriptRepository>().AsImplementedInterfaces().SingleInstance();
        // Registered only as its own type, so a single scheduler instance is shared by every
        // consumer in the container.
        builder.RegisterType<LuaSimulatorSharedScheduler>().SingleInstance();

        //register all classes of IValidator<T>
        builder.RegisterAssemblyTypes(typeof(ExportScriptService).Assembly).
                                                                   AsClosedTypesOf(typeof(IValidator<>)).
                                                                                       AsImplementedInterfaces().
                                                                                       SingleInstance();

        //validators for each command type
        builder.RegisterType<ScriptCommandValidatorCollection>().AsSelf().SingleInstance();


        //register all required validators
        foreach (var type in ScriptCommandValidatorCollection.GetRequiredValidatorTypes())
        {
            // This runs while the container is being built, so GetRequiredValidatorTypes is called
            // statically and cannot use any resolved service.
            builder.RegisterType(type).AsSelf().SingleInstance();
        }
    }
}
