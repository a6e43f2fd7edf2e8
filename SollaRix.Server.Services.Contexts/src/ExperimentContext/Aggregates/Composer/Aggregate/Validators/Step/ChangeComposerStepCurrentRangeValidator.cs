/*
 * Validates the command that changes a composer step's current range by combining the shared step
 * id rules with the current range rules.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step;

public class ChangeComposerStepCurrentRangeValidator : CommandValidator<ChangeComposerStepCurrentRange> {
    public ChangeComposerStepCurrentRangeValidator() {
        Include(new ComposerStepId<ChangeComposerStepCurrentRange>());
        // This component only requires CurrentRange to be non-null. It does not check which range
        // is chosen, so any non-null value passes here.
        Include(new ComposerStepCurrentRange<ChangeComposerStepCurrentRange>());
    }
}
