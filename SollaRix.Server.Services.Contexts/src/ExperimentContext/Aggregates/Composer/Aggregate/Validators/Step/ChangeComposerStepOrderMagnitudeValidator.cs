/*
 * Validates the command that changes a composer step's order of magnitude. Its constructor only
 * includes the step id component and the order magnitude component.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step;

public class ChangeComposerStepOrderMagnitudeValidator : CommandValidator<ChangeComposerStepOrderMagnitude> {
    public ChangeComposerStepOrderMagnitudeValidator() {
        Include(new ComposerStepId<ChangeComposerStepOrderMagnitude>());
        // To add another check to this command, include a further component or add rules in this
        // constructor, which applies them to every validation of this command.
        Include(new ComposerStepOrderMagnitude<ChangeComposerStepOrderMagnitude>());
    }
}
