/*
 * Declares the validator for LockComposer commands; its empty constructor registers no rules, so
 * only CommandValidator's own checks apply.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Composer;

public class LockComposerValidator : CommandValidator<LockComposer>
{
    public LockComposerValidator()
    {
    }
}
