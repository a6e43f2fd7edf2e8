/*
 * Validates an experiment's optional reference id with two FluentValidation rules; the uniqueness
 * rule reads the experiment query read model.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Experiment;

/// <summary>
/// The reference id is optional; a given one has at most 255 characters and no other experiment
/// holds it.
/// </summary>
public class ExperimentRefId<T> : ValidatorBase<T>
    where T : IExperimentRefId
{
    public ExperimentRefId(IReadModelReader<Contract.Contexts.ExperimentContext.Queries.Experiments.Experiment> reader)
    {
        RuleFor(item => item.RefId).MaximumLength(255).WithErrorCode($"{Name}_1").WithSeverity(Severity.Error);

        // The stored experiment whose ResponseId equals the validated AggregateId is skipped, so
        // an experiment that keeps its own RefId passes; a null or empty RefId skips the lookup
        // entirely.
        RuleFor(item => item)
            .Must(item => string.IsNullOrEmpty(item.RefId)
                          || !reader.Get().Any(model => model.RefId == item.RefId && model.ResponseId != item.AggregateId))
            .WithName(nameof(IExperimentRefId.RefId))
            .WithMessage("Specified RefId already exists.")
            .BuildWithError($"{Name}_2");
    }
}
