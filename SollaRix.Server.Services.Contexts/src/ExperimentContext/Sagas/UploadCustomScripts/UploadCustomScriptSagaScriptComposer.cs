/*
 * Read-model row per composer, with its name and experiment flag, kept current by the saga's
 * composer event handlers and read when checking upload commands.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UploadCustomScripts
{
    public class UploadCustomScriptSagaScriptComposer : ResponseBase
    {
        public string Name { get; set; }
        public bool IsExperimentComposer { get; set; }

        public UploadCustomScriptSagaScriptComposer(Guid responseId, long versionNumber, string name, bool isExperimentComposer) : base(responseId, versionNumber)
        {
            Name = name;

            IsExperimentComposer = isExperimentComposer;
        }
    }
}
