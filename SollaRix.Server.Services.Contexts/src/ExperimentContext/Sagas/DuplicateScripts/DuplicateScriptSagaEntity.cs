/*
 * Holds the state of one running duplication. ResponseId is the command's correlation id, so each
 * saga step can find the source and duplicate script ids, the requested script type, the target
 * graph column and the composer.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Script;
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateScripts;

public class DuplicateScriptSagaEntity : ResponseBase
{
    public DuplicateScriptSagaEntity(Guid responseId,
        long versionNumber,
        Guid sourceScriptId,
        Guid duplicateScriptId,
        ScriptTypeEnum duplicateScriptType,
        Guid duplicateGraphColumnId,
        ushort[]? scriptBody,
        string? scriptHash,
        Guid composerId) : base(responseId, versionNumber)
    {
        this.SourceScriptId = sourceScriptId;
        this.DuplicateGraphColumnId = duplicateGraphColumnId;
        this.ScriptBody = scriptBody;
        this.ScriptHash = scriptHash;
        this.ComposerId = composerId;
        this.DuplicateScriptId = duplicateScriptId;
        this.DuplicateScriptType = duplicateScriptType;
    }

    public Guid SourceScriptId { get; set; }

    public Guid DuplicateGraphColumnId { get; set; }

    /// <summary>
    /// This is null when the entity is created; after the copy step it holds the last body
    /// captured, or an empty array if none was seen.
    /// </summary>
    public ushort[]? ScriptBody { get; set; }

    /// <summary>
    /// This follows the same rule as ScriptBody, falling back to an empty string.
    /// </summary>
    public string? ScriptHash { get; set; }

    public Guid ComposerId { get; set; }

    public Guid DuplicateScriptId { get; set; }

    public ScriptTypeEnum DuplicateScriptType { get; set; }
}
