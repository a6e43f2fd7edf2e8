/*
 * Query response that bundles an aggregate id, the Guid of a duplicate graph column, an export
 * string, a script type and a default script body. The response id and version number go to
 * ResponseBase.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ImportComposers;

public sealed class ImportComposerSagaEntity : ResponseBase
{
    public Guid AggregateId { get; set; }
    public Guid DuplicateGraphColumnId { get; set; }
    public string ExportString { get; set; }
    public ScriptTypeEnum ScriptType { get; set; }
    public ushort[] DefaultScriptBody { get; set; }

    /// <summary>
    /// Assigns each argument unchanged to its property. Nothing is validated, so null strings or
    /// arrays pass straight through.
    /// </summary>
    public ImportComposerSagaEntity(Guid responseId, long versionNumber, Guid aggregateId, Guid duplicateGraphColumnId, string exportString, ScriptTypeEnum scriptType, ushort[] defaultScriptBody) : base(responseId, versionNumber)
    {
        AggregateId = aggregateId;
        DuplicateGraphColumnId = duplicateGraphColumnId;
        ExportString = exportString;
        ScriptType = scriptType;
        DefaultScriptBody = defaultScriptBody;
    }
}
