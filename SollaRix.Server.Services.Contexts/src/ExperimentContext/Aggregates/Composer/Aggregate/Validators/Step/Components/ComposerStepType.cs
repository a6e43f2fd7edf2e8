/*
 * Requires a composer step to carry a StepType and fails when it is null.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components
{
    using SollaRix.Server.Contract.Infrastructure.Commands;

    using FluentValidation;

    public class ComposerStepType<T> : ValidatorBase<T>
        where T : IComposerStepType
    {
        public ComposerStepType()
        {
            // Here the error code is this.Name followed by "_1", and the severity is set directly
            // instead of through BuildWithError.
            this.RuleFor(item => item.StepType)
                .NotNull()
                .WithErrorCode($"{this.Name}_1")
                .WithSeverity(Severity.Error);
        }
    }
}
