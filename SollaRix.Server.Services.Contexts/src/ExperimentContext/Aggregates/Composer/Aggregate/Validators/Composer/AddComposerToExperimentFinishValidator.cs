/*
 * Declares the validator for AddComposerToExperimentFinish commands; it adds no rules, so only
 * whatever CommandValidator itself applies is checked.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Composer;

public class AddComposerToExperimentFinishValidator : CommandValidator<AddComposerToExperimentFinish>
{
}
