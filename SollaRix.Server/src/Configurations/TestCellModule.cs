/*
 * Registers the test cell services, repositories and validators with the Autofac container when
 * the module is loaded into a ContainerBuilder. Each component kind gets a service and a
 * repository, exposed only through the interfaces they implement, so consumers depend on
 * interfaces and the container wires dependencies in by constructor. Validators enter twice: an
 * assembly scan exposes them as IValidator<T>, and a type list taken from the validator collection
 * registers chosen ones again by class so the collection can pull them in.
 */
using Autofac;
using SollaRix.Server.Domain.TestCells.Components.ComponentImages;
using SollaRix.Server.Domain.TestCells.Components.Electrodes;
using SollaRix.Server.Domain.TestCells.Components.Electrolytes;
using SollaRix.Server.Domain.TestCells.Components.InsulationSleeves;
using SollaRix.Server.Domain.TestCells.Components.LowerPlungers;
using SollaRix.Server.Domain.TestCells.Components.Materials;
using SollaRix.Server.Domain.TestCells.Components.SealingRings;
using SollaRix.Server.Domain.TestCells.Components.UpperPlungers;
using SollaRix.Server.Domain.TestCells.TestCells;
using SollaRix.Server.Domain.TestCells.Validators;
using SollaRix.Server.Infrastructure.Postgresql;
using SollaRix.Server.Infrastructure.Postgresql.Components;
using FluentValidation;

namespace SollaRix.Server.Configurations;

/// <summary>
/// Test cell services and repositories are all singletons.
/// </summary>
public class TestCellModule : Module
{
    /// <summary>
    /// Autofac calls this while building the container; order matters only where two types expose
    /// the same interface, since the last registration then wins a single resolve.
    /// </summary>
    protected override void Load(ContainerBuilder builder)
    {
        base.Load(builder);
        // With AsImplementedInterfaces alone, resolving TestCellService by its class fails;
        // consumers must ask for one of its interfaces.
        builder
            .RegisterType<TestCellService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;
        builder
            .RegisterType<CompatibleTestCellService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;
        // A singleton captures its constructor dependencies for the container's lifetime, so
        // anything injected here is held once and shared by every caller.
        builder
            .RegisterType<TestCellRepository>()
            .AsImplementedInterfaces()
            .SingleInstance();

        builder
            .RegisterType<TestCellBuildsRepository>()
            .AsImplementedInterfaces()
            .SingleInstance();
        builder
            .RegisterType<ElectrodeService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;
        builder
            .RegisterType<ElectrodeRepository>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;

        builder
            .RegisterType<LowerPlungerService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;
        builder
            .RegisterType<LowerPlungerRepository>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;

        builder
            .RegisterType<UpperPlungerService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;
        builder
            .RegisterType<UpperPlungerRepository>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;

        builder
            .RegisterType<ElectrolyteService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;
        builder
            .RegisterType<ElectrolyteRepository>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;

        builder
            .RegisterType<SealingRingService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;
        builder
            .RegisterType<SealingRingRepository>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;

        builder
            .RegisterType<InsulationSleeveService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;
        builder
            .RegisterType<InsulationSleeveRepository>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;

        builder
            .RegisterType<ComponentImageService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;
        builder
            .RegisterType<ComponentImageRepository>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;
        builder
            .RegisterType<MaterialService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;
        builder
            .RegisterType<MaterialRepository>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;

        // Scans the assembly and registers each validator under its closed IValidator<T> interface
        // only, not as its own class.
        builder
           .RegisterAssemblyTypes(typeof(TestCellService).Assembly)
           .AsClosedTypesOf(typeof(IValidator<>))
           .SingleInstance();

        // The collection is resolved by its concrete type.
        builder
            .RegisterType<TestCellCommandValidatorCollection>()
            .AsSelf()
            .SingleInstance()
            ;        
        // Registers these validators as their own class so the collection can resolve them by
        // type. A type also found by the scan gets two separate singleton instances.
        var validatorTypes = TestCellCommandValidatorCollection.GetRequiredValidatorTypes();
        // The list is read once here at registration time; an empty list adds no registrations,
        // and a type repeated in it is registered twice, so the later registration wins.
        foreach (var validatorType in validatorTypes)
        {
            // The non-generic RegisterType overload takes the runtime Type from the list, since
            // the loop handles whatever types the collection reports.
            builder
                .RegisterType(validatorType)
                .AsSelf()
                .SingleInstance()
                ;
        }
    }
}
