/*
 * Response object built on ResponseBase from an id and a version number. It bundles a
 * CreateDefaultComposer command with a graph column template id and a write-protection correlation
 * id.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UploadCustomScriptToExperiments
{
    public class UploadCustomScriptToExperimentEntity : ResponseBase
    {
        #region Constructors

        /// <summary>
        /// responseId and versionNumber go straight to ResponseBase. The other three arguments are
        /// stored unchanged and stay publicly settable afterwards.
        /// </summary>
        public UploadCustomScriptToExperimentEntity(Guid responseId, long versionNumber,
            CreateDefaultComposer createDefaultComposer, Guid graphColumnTemplateId, Guid writeProtectionCorrelationId)
            : base(responseId, versionNumber)
        {
            CreateDefaultComposer = createDefaultComposer;
            GraphColumnTemplateId = graphColumnTemplateId;
            WriteProtectionCorrelationId = writeProtectionCorrelationId;
        }

        #endregion

        #region Properties

        public CreateDefaultComposer CreateDefaultComposer { get; set; }
        public Guid GraphColumnTemplateId { get; set; }
        public Guid WriteProtectionCorrelationId { get; set; }

        #endregion
    }
}
