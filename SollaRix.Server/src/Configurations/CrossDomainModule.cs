/*
 * Registers the cross-domain services, twenty-two in all, each as one shared instance exposed only
 * through the interfaces it implements. Because every registration uses the same lifetime and
 * exposure, order matters only when two of these types implement the same interface: Autofac then
 * hands out the one registered last for a single dependency, and both for an IEnumerable.
 */
using Autofac;
using SollaRix.Server.Domain.CrossDomain;

namespace SollaRix.Server.Configurations;

/// <summary>
/// Autofac module for registering cross-domain services
/// </summary>
public class CrossDomainModule : Module
{
    /// <summary>
    /// Registers all cross-domain services with singleton lifetime
    /// These services mediate operations between isolated domains
    /// </summary>
    protected override void Load(ContainerBuilder builder)
    {
        base.Load(builder);

        // AsImplementedInterfaces leaves the concrete class unregistered, so resolving
        // TestCellExperimentCrossDomainService by class name fails; consumers take its interface,
        // as with every registration in this method.
        builder.RegisterType<TestCellExperimentCrossDomainService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;

        builder.RegisterType<TestCellControllerCrossDomainService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;

        builder.RegisterType<TestCellScriptExecutionCrossDomainService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;

        // SingleInstance means each constructor dependency of these services is resolved once,
        // from the container's root scope, and held for the container's lifetime.
        builder.RegisterType<ExperimentScriptCrossDomainService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;

        builder.RegisterType<ExperimentTestCellCrossDomainService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;

        builder.RegisterType<ExperimentControllerCrossDomainService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;

        builder.RegisterType<ExperimentScriptExecutionCrossDomainService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;

        builder.RegisterType<ExperimentStatisticsCrossDomainService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;

        builder.RegisterType<ExperimentTemperatureControllerCrossDomainService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;

        // Each registration is a separate component, so registering one of these types a second
        // time elsewhere would give a second shared instance rather than reuse this one.
        builder.RegisterType<ScriptExecutionTestCellCrossDomainService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;

        builder.RegisterType<ScriptExecutionControllerCrossDomainService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;

        builder.RegisterType<ScriptExecutionExperimentCrossDomainService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;

        builder.RegisterType<MeasurementsStatisticsCrossDomainService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;

        builder.RegisterType<ControllerTestCellCrossDomainService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;

        builder.RegisterType<ControllerExperimentCrossDomainService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;

        builder.RegisterType<ControllerScriptExecutionCrossDomainService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;

        builder.RegisterType<ControllerTemperatureControllerCrossDomainService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;

        builder.RegisterType<ScriptExperimentCrossDomainService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;

        builder.RegisterType<ScriptScriptExecutionCrossDomainService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;

        builder.RegisterType<TemperatureControllerToControllerCrossDomainService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;

        builder.RegisterType<TemperatureControllerToMeasurementCrossDomainService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;

        // DashboardCrossDomainService is registered last, so if it shares an interface with any
        // earlier service here, it becomes the default for that interface.
        builder.RegisterType<DashboardCrossDomainService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;
    }
}
