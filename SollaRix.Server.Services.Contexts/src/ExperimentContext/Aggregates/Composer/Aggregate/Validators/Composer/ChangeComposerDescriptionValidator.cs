/*
 * Validates ChangeComposerDescription commands solely by pulling in the ComposerDescription
 * component's rules, keeping description checks in one shared place.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Composer.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Composer;

public class ChangeComposerDescriptionValidator : CommandValidator<ChangeComposerDescription>
{
    public ChangeComposerDescriptionValidator()
    {
        // Include adds the component's rules to this validator's own rule set.
        Include(new ComposerDescription<ChangeComposerDescription>());
    }
}
