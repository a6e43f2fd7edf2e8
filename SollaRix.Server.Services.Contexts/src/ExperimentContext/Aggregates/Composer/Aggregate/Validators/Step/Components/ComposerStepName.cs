/*
 * Requires a step's Name to be non-null and at most 50 characters, reporting codes "_1" and "_2"
 * at Error severity.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

public class ComposerStepName<T> : ValidatorBase<T> where T : IComposerStepName
{
    /// <summary>
    /// this.Name in the error codes is the validator's own Name, not the step's Name. Length(0, 50)
    /// accepts an empty string and rejects a 51-character name with "_2".
    /// </summary>
    public ComposerStepName()
    {
        // Name
        this.RuleFor(item => item.Name)
            .NotNull()
            .WithErrorCode($"{this.Name}_1")
            .WithSeverity(Severity.Error);

        // Name
        this.RuleFor(item => item.Name)
            .Length(0, 50)
            .WithErrorCode($"{this.Name}_2")
            .WithSeverity(Severity.Error);
    }
}
