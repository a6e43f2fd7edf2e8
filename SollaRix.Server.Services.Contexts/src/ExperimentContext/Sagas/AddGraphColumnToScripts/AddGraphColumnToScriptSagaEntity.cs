/*
 * A pending-work record for AddGraphColumnToScriptSaga. ResponseId holds the command's correlation
 * id, ScriptId the target script, and GraphColumnId the id the duplicated column will have.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.AddGraphColumnToScripts;

public class AddGraphColumnToScriptSagaEntity : ResponseBase
{
    public AddGraphColumnToScriptSagaEntity(Guid responseId, long versionNumber, Guid scriptId, Guid graphColumnId) : base(responseId, versionNumber)
    {
        ScriptId = scriptId;
        GraphColumnId = graphColumnId;
    }

    public Guid ScriptId { get; set; }
    public Guid GraphColumnId { get; set; }
}
