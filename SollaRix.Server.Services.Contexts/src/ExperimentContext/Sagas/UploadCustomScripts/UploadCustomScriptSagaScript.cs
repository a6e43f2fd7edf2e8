/*
 * Read-model row holding only the id of the current default script, which each upload duplicates.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UploadCustomScripts
{
    public class UploadCustomScriptSagaScript : ResponseBase
    {
        public UploadCustomScriptSagaScript(Guid responseId, long versionNumber) : base(responseId, versionNumber)
        {
        }
    }
}
