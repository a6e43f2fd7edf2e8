/*
 * Validates the command that changes a composer step's voltage value type by combining the shared
 * step id rules with the voltage value type component.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step;

public class ChangeComposerStepVoltageValueTypeValidator : CommandValidator<ChangeComposerStepVoltageValueType> {
    public ChangeComposerStepVoltageValueTypeValidator() {
        Include(new ComposerStepId<ChangeComposerStepVoltageValueType>());
        // This is separate from the current value type component, so the voltage and current value
        // types are validated by different rule sets.
        Include(new ComposerStepVoltageValueType<ChangeComposerStepVoltageValueType>());
    }
}
