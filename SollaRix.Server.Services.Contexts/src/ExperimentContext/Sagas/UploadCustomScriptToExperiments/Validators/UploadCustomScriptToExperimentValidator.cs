/*
 * Builds the validator for the UploadCustomScriptToExperiment command from reusable components. It
 * includes the experiment composer name, cell group id, description and upload script checks. Only
 * the name component receives the composer read-model reader, so only it can consult stored
 * composer records.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UploadCustomScriptToExperiments.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UploadCustomScriptToExperiments.Validators;

public class UploadCustomScriptToExperimentValidator : CommandValidator<UploadCustomScriptToExperiment>
{
    /// <summary>
    /// The reader is injected here and passed to ExperimentComposerName alone.
    /// </summary>
    public UploadCustomScriptToExperimentValidator(IReadModelReader<UploadCustomScriptToExperimentSagaScriptComposer> reader)
    {
        Include(new ExperimentComposerName<UploadCustomScriptToExperiment>(reader));
        Include(new CellGroupId<UploadCustomScriptToExperiment>());
        Include(new ComposerDescription<UploadCustomScriptToExperiment>());
        Include(new UploadScript<UploadCustomScriptToExperiment>());
    }
}
