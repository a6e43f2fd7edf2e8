/*
 * Read-write composer name component for upload-custom-scripts saga commands.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UploadCustomScripts.Validators.Components;

public interface IComposerName : ICommand
{
    string Name { get; set; }
}
