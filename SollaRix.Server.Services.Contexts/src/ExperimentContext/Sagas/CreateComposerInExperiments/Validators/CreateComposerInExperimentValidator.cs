/*
 * Builds the rule set for a CreateComposerInExperiment command by including five component checks
 * on name, description, composer id, cell group id and safety limits.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.CreateComposerInExperiments.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.CreateComposerInExperiments.Validators
{
    public class CreateComposerInExperimentValidator : CommandValidator<CreateComposerInExperiment>
    {
        public CreateComposerInExperimentValidator(IReadModelReader<CreateComposerInExperimentSagaScriptComposer> reader) :
            base()
        {
            // Only this component receives the composer read-model reader, so it is the one check
            // here given access to stored composer records.
            Include(new ExperimentComposerName<CreateComposerInExperiment>(reader));
            Include(new ComposerDescription<CreateComposerInExperiment>());
            Include(new ComposerId<CreateComposerInExperiment>());
            Include(new CellGroupId<CreateComposerInExperiment>());
            Include(new SafetyLimits<CreateComposerInExperiment>());
        }
    }
}
