/*
 * Validates a command's composer name with format rules first, then a uniqueness check against the
 * ScriptComposer read models from the injected reader.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Composers;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Composer.Components;

/// <summary>
/// A composer name of 2 to 255 file-name conform characters that no other non-experiment composer
/// holds; the composer being renamed may keep its own name.
/// </summary>
public class ComposerName<T> : ValidatorBase<T>
    where T : IComposerName
{
    public ComposerName(IReadModelReader<ScriptComposer> reader)
    {
        // Stop at class level ends validation at the first failing rule, so an empty name reports
        // only the _1 error, and the uniqueness scan runs only after all three format rules pass.
        ClassLevelCascadeMode = CascadeMode.Stop;

        RuleFor(item => item.Name).NotEmpty().WithErrorCode($"{Name}_1").WithSeverity(Severity.Error);
        RuleFor(item => item.Name).Length(2, 255).WithErrorCode($"{Name}_2").WithSeverity(Severity.Error);
        RuleFor(item => item.Name).IsFileNameConform().BuildWithError();

        // Matches whose ResponseId equals the command's AggregateId are skipped, so a rename to
        // its current name passes; the failure is reported under Name.
        RuleFor(item => item)
            .Must(item => !reader.Get().Any(model => model.Name == item.Name
                                                     && !model.IsExperimentComposer
                                                     && model.ResponseId != item.AggregateId))
            .WithName(nameof(IComposerName.Name))
            .WithMessage("Script with that name already exists")
            .BuildWithError($"{Name}_3");
    }
}
