/*
 * Query response that pairs one composer name with a flag telling whether that composer is an
 * experiment composer. The response id and version number go to ResponseBase.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ImportComposers;

public sealed class ImportComposerSagaExistingComposerNames : ResponseBase
{
    public string Name { get; set; }
    public bool IsExperimentComposer { get; set; }

    /// <summary>
    /// One instance describes one name, so a list of existing names takes one response per name.
    /// </summary>
    public ImportComposerSagaExistingComposerNames(Guid responseId, long versionNumber, string name, bool isExperimentComposer) : base(responseId, versionNumber)
    {
        Name = name;
        IsExperimentComposer = isExperimentComposer;
    }
}
