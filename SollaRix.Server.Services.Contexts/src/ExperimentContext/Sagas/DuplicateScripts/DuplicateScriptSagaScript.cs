/*
 * A read model row linking a script, whose id is the ResponseId, to its current graph column, or
 * to Guid.Empty when it has none.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateScripts;

public class DuplicateScriptSagaScript : ResponseBase
{
    public DuplicateScriptSagaScript(Guid responseId, long versionNumber, Guid graphColumnId) : base(responseId,
        versionNumber)
    {
        GraphColumnId = graphColumnId;
    }

    public Guid GraphColumnId { get; set; }
}
