/*
 * Validates the command that renames a composer step by combining the shared step id rules with
 * the step name rules.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step;

public class RenameComposerStepValidator : CommandValidator<RenameComposerStep> {
    public RenameComposerStepValidator() {
        Include(new ComposerStepId<RenameComposerStep>());
        // The name rules come entirely from the component, so any change to what counts as a valid
        // name belongs there rather than here.
        Include(new ComposerStepName<RenameComposerStep>());
    }
}
