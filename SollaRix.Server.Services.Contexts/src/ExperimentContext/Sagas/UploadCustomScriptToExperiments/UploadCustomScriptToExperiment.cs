/*
 * Holds the data for a command that uploads a custom script to experiments: a body of 16-bit
 * values with a hash, a name and a description, and the cell group, composer and graph column
 * template ids it targets.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UploadCustomScriptToExperiments.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UploadCustomScriptToExperiments;

public class UploadCustomScriptToExperiment : CommandBase,
    IComposerName,
    IComposerDescription,
    IUploadScript,
    ICellGroupId,
    IComposerId
{
    #region Properties

    public ushort[] Body { get; set; }
    public string Hash { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public Guid CellGroupId { get; set; }
    public Guid ComposerId { get; set; }
    public Guid GraphColumnTemplateId { get; set; }

    #endregion
}
