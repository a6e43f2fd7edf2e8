/*
 * Validates the command that changes a composer step's type. It reuses the same type component
 * that CreateComposerStepValidator includes.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step;

public class ChangeComposerStepTypeValidator : CommandValidator<ChangeComposerStepType> {
    public ChangeComposerStepTypeValidator() {
        Include(new ComposerStepId<ChangeComposerStepType>());
        // Because both validators share this component, any change to the type rules affects both
        // changing a step's type and creating a step.
        Include(new ComposerStepType<ChangeComposerStepType>());
    }
}
