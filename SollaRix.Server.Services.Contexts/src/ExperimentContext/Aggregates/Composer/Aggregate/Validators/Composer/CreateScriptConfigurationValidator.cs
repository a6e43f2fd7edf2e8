/*
 * Requires CreateScriptConfiguration commands to carry a custom script body whenever their script
 * type is set.
 */
using FluentValidation;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Composer;

public class CreateScriptConfigurationValidator : CommandValidator<CreateScriptConfiguration>
{
    public CreateScriptConfigurationValidator()
    {
        // For a non-default ScriptType a null body fails and the message names that type; with the
        // default type any body, including null, passes. Only null is rejected, not empty text.
        RuleFor(item => item.CustomScriptBody)
            .Must((command, body) =>
                command.ScriptType != default(ScriptTypeEnum) ? body != null : true)
            .WithMessage((command) => $"{nameof(CreateScriptConfiguration.CustomScriptBody)} must not be null if scriptType is {command.ScriptType}")
            .BuildWithError();
    }
}
