/*
 * FluentValidation component for any IExportName type, limiting ExportName to between 3 and 50
 * characters.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.StreamExportDefinitions;
using FluentValidation;
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Aggregate.Validators.Components;

public class ExportName<T> : ValidatorBase<T> where T : IExportName
{
    public ExportName()
    {
        const int MIN_LENGTH = 3;
        const int MAX_LENGTH = 50;

        // Both bounds are inclusive: "ab" fails, while "abc" and a 50-character name pass.
        RuleFor(item => item.ExportName)
            .Length(MIN_LENGTH, MAX_LENGTH)
            .BuildWithError();
    }
}
