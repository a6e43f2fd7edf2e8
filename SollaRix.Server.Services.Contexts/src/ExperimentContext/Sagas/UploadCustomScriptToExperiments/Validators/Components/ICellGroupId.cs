/*
 * Read-write cell group Guid component for upload-custom-script-to-experiments saga commands.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UploadCustomScriptToExperiments.Validators.Components;

public interface ICellGroupId : ICommand
{
    Guid CellGroupId { get; set; }
}
