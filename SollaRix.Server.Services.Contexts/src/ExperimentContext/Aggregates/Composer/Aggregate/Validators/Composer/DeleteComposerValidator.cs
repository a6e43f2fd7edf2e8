/*
 * Declares the validator for DeleteComposer commands with no rules beyond those CommandValidator
 * provides.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Composer;

public class DeleteComposerValidator : CommandValidator<DeleteComposer>
{
}
