/*
 * Validates RenameComposer commands through the ComposerName component, which receives the
 * ScriptComposer read-model reader passed to this validator's constructor, so the validator can
 * only be built once such a reader is available.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Composer.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Composer;

public class RenameComposerValidator : CommandValidator<RenameComposer>
{
    public RenameComposerValidator(IReadModelReader<Contract.Contexts.ExperimentContext.Queries.Composers.ScriptComposer> reader)
    {
        Include(new ComposerName<RenameComposer>(reader));
    }
}
