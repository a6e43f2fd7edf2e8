/*
 * Checks a composer description: too long is an error, and missing is only a warning.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.CreateComposersSaga.Validators.Components;

public class ComposerDescription<T> : ValidatorBase<T>
    where T : IComposerDescription
{
    public ComposerDescription()
    {
        RuleFor(item => item.Description)
            .MaximumLength(10000)
            .WithErrorCode($"{Name}_{1}")
            .WithSeverity(Severity.Error);
        
        // A null description is reported as a warning rather than an error; MaximumLength above
        // does not flag null.
        RuleFor(item => item.Description)
            .NotNull()
            .WithErrorCode($"{Name}_{2}")
            .WithSeverity(Severity.Warning);
    }
}
