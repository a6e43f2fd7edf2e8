/*
 * Validates the command that sets electrode modes on a composer step by combining the shared step
 * id rules with the rules on the electrode modes to set.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step;

public class SetElectrodeModeComposerStepValidator : CommandValidator<SetElectrodeModeComposerStep> {
    public SetElectrodeModeComposerStepValidator() {
        Include(new ComposerStepId<SetElectrodeModeComposerStep>());
        // The electrode modes component is used only by this validator in the code shown, so its
        // rules affect only this command.
        Include(new ComposerStepElectrodeModesToSet<SetElectrodeModeComposerStep>());
    }
}
