/*
 * Validates the command that changes a composer step's current value type. It has no rules of its
 * own and only combines the shared step id and current value type components.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step;

public class ChangeComposerStepCurrentValueTypeValidator : CommandValidator<ChangeComposerStepCurrentValueType> {
    public ChangeComposerStepCurrentValueTypeValidator() {
        Include(new ComposerStepId<ChangeComposerStepCurrentValueType>());
        // The generic argument binds this component to this command type, so the command must
        // expose the properties the component's rules read.
        Include(new ComposerStepCurrentValueType<ChangeComposerStepCurrentValueType>());
    }
}
