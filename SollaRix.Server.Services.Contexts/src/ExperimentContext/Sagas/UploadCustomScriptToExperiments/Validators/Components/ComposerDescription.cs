/*
 * Validator component for any IComposerDescription with two separately coded rules: an error for
 * overlong text and a warning for a null description.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UploadCustomScriptToExperiments.Validators.Components;

public class ComposerDescription<T> : ValidatorBase<T>
    where T : IComposerDescription
{
    public ComposerDescription()
    {
        // MaximumLength passes on null in FluentValidation, so a null description is reported only
        // by the rule below.
        RuleFor(item => item.Description)
            .MaximumLength(10_000)
            .WithErrorCode(Name + "_1")
            .WithSeverity(Severity.Error);

        // Reported with Warning severity and code Name + "_2" rather than as an error.
        RuleFor(item => item.Description)
            .NotNull()
            .WithErrorCode(Name + "_2")
            .WithSeverity(Severity.Warning);
    }
}
