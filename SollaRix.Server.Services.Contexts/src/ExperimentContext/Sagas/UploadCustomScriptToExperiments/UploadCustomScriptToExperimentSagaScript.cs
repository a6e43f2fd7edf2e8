/*
 * Defines two response types that pass a response id and version number to ResponseBase. The
 * composer variant adds a name, an experiment id, a cell group id and an experiment-composer flag.
 * The upload-to-experiment validator reads it through an IReadModelReader of this type.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UploadCustomScriptToExperiments;

public class UploadCustomScriptToExperimentSagaScript : ResponseBase
{
    public UploadCustomScriptToExperimentSagaScript(
        Guid responseId,
        long versionNumber)
        : base(responseId, versionNumber)
    {
    }
}

public class UploadCustomScriptToExperimentSagaScriptComposer : ResponseBase
{
    public string Name { get; set; }

    public Guid ExperimentId { get; set; }

    public Guid CellGroupId { get; set; }

    public bool IsExperimentComposer { get; set; }

    /// <summary>
    /// All four extra fields are set here; the flag separates experiment composers from other
    /// composer records.
    /// </summary>
    public UploadCustomScriptToExperimentSagaScriptComposer(
        Guid responseId,
        long versionNumber,
        string name,
        Guid experimentId,
        Guid cellGroupId,
        bool isExperimentComposer)
        : base(responseId, versionNumber)
    {
        Name = name;
        ExperimentId = experimentId;
        CellGroupId = cellGroupId;
        IsExperimentComposer = isExperimentComposer;
    }
}
