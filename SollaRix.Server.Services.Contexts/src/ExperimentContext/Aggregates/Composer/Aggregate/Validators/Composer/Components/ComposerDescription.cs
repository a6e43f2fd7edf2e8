/*
 * Checks a command's description: text over 10,000 characters is an error, while a missing
 * description only raises a warning.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Composer.Components
{
    public class ComposerDescription<T> : ValidatorBase<T> where T : IComposerDescription
    {
        public ComposerDescription()
        {
            RuleFor(item => item.Description).MaximumLength(10_000).WithErrorCode($"{Name}_1").WithSeverity(Severity.Error);
            // A null description passes the length rule above, so it produces only this warning.
            RuleFor(item => item.Description).NotNull().WithErrorCode($"{Name}_2").WithSeverity(Severity.Warning);
        }
    }
}
