/*
 * Builds the CreateComposer validator from three shared parts: name, description and safety
 * limits. CreateComposer must meet each part's interface constraint.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.CreateComposersSaga.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.CreateComposersSaga.Validators;

public class CreateComposerValidator : CommandValidator<CreateComposer>
{
    public CreateComposerValidator(IReadModelReader<CreateComposerSagaScriptComposer> reader)
    {
        // The read-model reader is passed through only to the name part, which uses it for the
        // uniqueness check.
        Include(new ComposerName<CreateComposer>(reader));
        Include(new ComposerDescription<CreateComposer>());
        Include(new SafetyLimits<CreateComposer>());
    }
}
