/*
 * Read-write composer description component for upload-custom-script-to-experiments saga commands.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UploadCustomScriptToExperiments.Validators.Components;

public interface IComposerDescription : ICommand
{
    string Description { get; set; }
}
