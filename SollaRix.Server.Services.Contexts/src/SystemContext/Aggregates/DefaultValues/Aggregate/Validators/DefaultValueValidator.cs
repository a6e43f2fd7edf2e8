/*
 * Rules for the Name of a CreateDefaultValue command or any subtype. A length outside 3 to 50
 * characters is an error, and a null or empty name is only a warning. Each rule's error code is
 * the validator's Name followed by a suffix from 1 to 4.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.DefaultValues.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.DefaultValues.Aggregate.Validators;
public class DefaultValueValidator<T> : ValidatorBase<T>
    where T : CreateDefaultValue
{
    public DefaultValueValidator()
    {
        RuleFor(item => item.Name)
                .MaximumLength(50)
                    .WithErrorCode($"{Name}_1")
                    .WithSeverity(Severity.Error);

        // Example: a name of "ab" fails with code suffix _2, and a 51-character name fails with
        // _1.
        RuleFor(item => item.Name)
                .MinimumLength(3)
                    .WithErrorCode($"{Name}_2")
                    .WithSeverity(Severity.Error);

        // FluentValidation length rules skip null, so a null Name produces only the warnings _3
        // and _4. An empty string instead fails _2 as an error and _4 as a warning.
        RuleFor(item => item.Name)
                .NotNull()
                    .WithErrorCode($"{Name}_3")
                    .WithSeverity(Severity.Warning);

        RuleFor(item => item.Name)
                .NotEmpty()
                    .WithErrorCode($"{Name}_4")
                    .WithSeverity(Severity.Warning);
    }
}
