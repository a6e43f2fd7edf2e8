/*
 * Saga state for one upload in progress: the correlation id as ResponseId, the
 * CreateDefaultComposer command prepared for later, and the separate correlation id used for the
 * relock step.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UploadCustomScripts
{
    public class UploadCustomScriptSagaEntity : ResponseBase
    {
        public UploadCustomScriptSagaEntity(Guid responseId, long versionNumber, CreateDefaultComposer createDefaultComposer, Guid writeProtectionCorrelationId) : base(responseId, versionNumber)
        {
            CreateDefaultComposer = createDefaultComposer;

            WriteProtectionCorrelationId = writeProtectionCorrelationId;
        }
        public CreateDefaultComposer CreateDefaultComposer { get; set; }

        /// <summary>
        /// Compared with the CorrelationId of WriteProtectionEnabled events; it is kept apart from
        /// ResponseId so that event can be told apart from the saga's other steps.
        /// </summary>
        public Guid WriteProtectionCorrelationId { get; set; }
    }
}
