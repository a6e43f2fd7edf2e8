/*
 * FluentValidation component for any IExportSerialization type that requires ExportSerialisation
 * to be non-null and applies no other check to its value.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.StreamExportDefinitions;
using FluentValidation;
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Aggregate.Validators.Components;

public class ExportSerialization<T> : ValidatorBase<T> where T : IExportSerialization
{
    public ExportSerialization()
    {
        RuleFor(item => item.ExportSerialisation)
            .NotNull()
            .BuildWithError();
    }
}
