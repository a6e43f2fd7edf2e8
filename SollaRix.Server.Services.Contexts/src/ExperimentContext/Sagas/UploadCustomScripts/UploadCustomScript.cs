/*
 * Command carrying a script upload: body, hash, name and description. It implements the interfaces
 * that generic validator components use as type constraints.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UploadCustomScripts.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UploadCustomScripts;

public class UploadCustomScript : CommandBase,
    IComposerName, 
    IComposerDescription, 
    IUploadScript
{
    /// <summary>
    /// Script content as an array of ushort values.
    /// </summary>
    public ushort[] Body { get; set; }

    /// <summary>
    /// Expected to match the script's computed hash.
    /// </summary>
    public string Hash { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }
}
