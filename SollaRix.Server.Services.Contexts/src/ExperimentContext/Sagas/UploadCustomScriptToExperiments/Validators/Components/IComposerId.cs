/*
 * Read-write composer Guid component for upload-custom-script-to-experiments saga commands.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UploadCustomScriptToExperiments.Validators.Components;

public interface IComposerId : ICommand
{
    Guid ComposerId { get; set; }
}
