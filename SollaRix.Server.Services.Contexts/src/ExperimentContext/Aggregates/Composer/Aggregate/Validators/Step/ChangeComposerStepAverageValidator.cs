/*
 * Validates ChangeComposerStepAverage commands by combining two shared rule components, one for
 * the step id and one for the average value, registered in the constructor.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step;

public class ChangeComposerStepAverageValidator : CommandValidator<ChangeComposerStepAverage>
{
    public ChangeComposerStepAverageValidator()
    {
        Include(new ComposerStepId<ChangeComposerStepAverage>());
        Include(new ComposerStepAverage<ChangeComposerStepAverage>());
    }
}
