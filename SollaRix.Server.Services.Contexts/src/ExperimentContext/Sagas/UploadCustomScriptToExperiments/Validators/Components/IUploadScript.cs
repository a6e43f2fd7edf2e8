/*
 * Read-write script body of unsigned 16-bit words plus its hash string for upload-to-experiments
 * commands.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UploadCustomScriptToExperiments.Validators.Components;

public interface IUploadScript : ICommand
{
    ushort[] Body { get; set; }
    string Hash { get; set; }
}
