/*
 * Validates the command that changes a composer step's bandwidth. It has no rules of its own and
 * only combines two shared component rule sets.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step;

public class ChangeComposerStepBandwidthValidator : CommandValidator<ChangeComposerStepBandwidth> {
    public ChangeComposerStepBandwidthValidator() {
        // Include adds the component's rules to this validator, so the step id checks and the
        // bandwidth non-null check run against the same command.
        Include(new ComposerStepId<ChangeComposerStepBandwidth>());
        Include(new ComposerStepBandwidth<ChangeComposerStepBandwidth>());
    }
}
