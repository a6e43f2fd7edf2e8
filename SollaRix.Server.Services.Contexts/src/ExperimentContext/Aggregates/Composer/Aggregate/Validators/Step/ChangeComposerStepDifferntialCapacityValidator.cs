/*
 * Validates the command that changes a composer step's differential capacity by combining the
 * shared step id rules with the differential capacity rules.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step;

/// <summary>
/// The class name is spelled Differntial while the command and component it uses are spelled
/// Differential, so searches for either spelling find only part of this code.
/// </summary>
public class ChangeComposerStepDifferntialCapacityValidator : CommandValidator<ChangeComposerStepDifferentialCapacity> {
    public ChangeComposerStepDifferntialCapacityValidator() {
        Include(new ComposerStepId<ChangeComposerStepDifferentialCapacity>());
        Include(new ComposerStepDifferentialCapacity<ChangeComposerStepDifferentialCapacity>());
    }
}
