/*
 * Checks a name through FluentValidation rules run in order: not empty, 2 to 255 characters,
 * file-name conform, then unique against the experiment read models.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Experiment;

/// <summary>
/// An experiment name of 2 to 255 file-name conform characters that no other experiment holds.
/// </summary>
public class ExperimentName<T> : ValidatorBase<T>
    where T : IExperimentName
{
    public ExperimentName(IReadModelReader<Contract.Contexts.ExperimentContext.Queries.Experiments.Experiment> reader)
    {
        // Stop ends validation at the first failing rule, so the read-model query for uniqueness
        // runs only for a name that passed the format rules.
        ClassLevelCascadeMode = CascadeMode.Stop;

        RuleFor(item => item.Name).NotEmpty().WithErrorCode($"{Name}_1").WithSeverity(Severity.Error);
        RuleFor(item => item.Name).Length(2, 255).WithErrorCode($"{Name}_2").WithSeverity(Severity.Error);
        RuleFor(item => item.Name).IsFileNameConform().BuildWithError();

        // The ResponseId check excludes the model of the same aggregate, so re-validating an
        // experiment under its own unchanged name passes.
        RuleFor(item => item)
            .Must(item => !reader.Get().Any(model => model.Name == item.Name && model.ResponseId != item.AggregateId))
            .WithName(nameof(IExperimentName.Name))
            .WithMessage("Specified Name already exists.")
            .BuildWithError($"{Name}_3");
    }
}
