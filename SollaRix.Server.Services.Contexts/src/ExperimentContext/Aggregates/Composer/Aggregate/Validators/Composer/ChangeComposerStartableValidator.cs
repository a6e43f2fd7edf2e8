/*
 * Declares the validator for ChangeComposerStartable commands; it defines no rules of its own
 * beyond those of CommandValidator.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Composer;

public class ChangeComposerStartableValidator : CommandValidator<ChangeComposerStartable>
{
}
