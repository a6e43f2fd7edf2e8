/*
 * Validates the command that changes a composer step's recording criteria by combining the
 * recording criteria rules with the shared step id rules.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step;

public class ChangeRecordingCriteriaValidator : CommandValidator<ChangeComposerStepRecordingCriteria> {
    public ChangeRecordingCriteriaValidator() {
        // Unlike its sibling validators, this one includes the criteria component before the step
        // id component. Any rule that depends on that order has to follow it.
        Include(new ComposerStepRecordingCriteria<ChangeComposerStepRecordingCriteria>());
        Include(new ComposerStepId<ChangeComposerStepRecordingCriteria>());
    }
}
