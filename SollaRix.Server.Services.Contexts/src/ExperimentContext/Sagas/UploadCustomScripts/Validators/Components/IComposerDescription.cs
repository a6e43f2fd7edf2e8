/*
 * Read-write composer description component for commands in the upload-custom-scripts saga's
 * validators.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UploadCustomScripts.Validators.Components;

public interface IComposerDescription : ICommand
{
    string Description { get; set; }
}
