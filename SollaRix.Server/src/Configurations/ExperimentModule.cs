/*
 * Registers the experiment services, repositories and chart template services as singletons, then
 * scans the ExperimentService assembly for FluentValidation validators and ICommandHandler<T>
 * implementations. Validator types listed by ExperimentCommandValidatorCollection are registered
 * again by concrete type so they can be injected directly.
 */
using Autofac;
using SollaRix.Server.Commands;
using SollaRix.Server.Domain.Experiments.Definition;
using SollaRix.Server.Domain.Experiments.Execution.ExecutionControl;
using SollaRix.Server.Domain.Experiments.Validators;
using SollaRix.Server.Domain.Measurements.Charts;
using SollaRix.Server.Domain.Measurements.Templates;
using SollaRix.Server.Infrastructure.Postgresql;
using SollaRix.Server.Infrastructure.Postgresql.Experiments;
using SollaRix.Server.Tools.Tracing;

namespace SollaRix.Server.Configurations;

/// <summary>
/// Autofac module for registering experiment domain services
/// Including experiment execution, charts, and validators
/// </summary>
public class ExperimentModule : Module
{
    /// <summary>
    /// Registers all experiment domain services and infrastructure
    /// </summary>
    protected override void Load(ContainerBuilder builder)
    {
        base.Load(builder);

        builder.RegisterType<DataViewChartService>()
            .AsImplementedInterfaces()
            .SingleInstance();

        // EnableTraceTimeForThisInterface comes from the tracing tools and is applied here only to
        // ExperimentService and ExperimentRepository; the other registrations in this method go
        // without it.
        builder.RegisterType<ExperimentService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            .EnableTraceTimeForThisInterface()
            ;
        builder.RegisterType<ExperimentExecutionService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;
        builder.RegisterType<ExperimentRepository>()
            .AsImplementedInterfaces()
            .SingleInstance()
            .EnableTraceTimeForThisInterface()
            ;
        builder.RegisterType<ExperimentCounterRepository>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;
        builder.RegisterType<ExperimentCellsService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;
        builder.RegisterType<ChartsTemplateRepository>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;
        builder.RegisterType<ChartsTemplateService>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;

        builder.RegisterAssemblyTypes(typeof(ExperimentService).Assembly)
            .AsClosedTypesOf(typeof(FluentValidation.IValidator<>))
            .AsImplementedInterfaces()
            .SingleInstance();

        // Each type closing ICommandHandler<T> is registered as that interface and its others,
        // with one instance per handler type shared by every command it handles, so any field it
        // keeps persists for the container's life.
        builder.RegisterAssemblyTypes(typeof(ExperimentService).Assembly)
            .AsClosedTypesOf(typeof(ICommandHandler<>))
            .AsImplementedInterfaces()
            .SingleInstance();

        builder.RegisterType<ExperimentCommandValidatorCollection>()
            .AsSelf()
            .SingleInstance();

        // The list is read from a static method during container build; AsSelf lets a validator be
        // resolved by its class, and a type also found by the scan above gets a second, separate
        // singleton.
        var requiredValidators = ExperimentCommandValidatorCollection.GetRequiredValidatorTypes();
        foreach (var validatorType in requiredValidators)
        {
            builder.RegisterType(validatorType)
                .AsSelf()
                .SingleInstance();
        }
    }
}
