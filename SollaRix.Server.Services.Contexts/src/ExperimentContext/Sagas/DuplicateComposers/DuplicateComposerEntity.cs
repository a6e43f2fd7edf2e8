/*
 * A read-model response that pairs a source composer id with three ids for its duplicate: the
 * composer, a script and a graph column.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateComposers {
    using System;
    using SollaRix.Server.Contract.Infrastructure.Queries;

    public class DuplicateComposerEntity : ResponseBase {
        /// <summary>
        /// The response id and version number go to ResponseBase, and the four Guids are stored as
        /// given, with no check for empty or repeated values.
        /// </summary>
        public DuplicateComposerEntity(
            Guid responseId,
            long versionNumber,
            Guid sourceComposerId,
            Guid duplicateComposerId,
            Guid duplicateScriptId,
            Guid duplicateGraphColumnId)
            : base(responseId, versionNumber) {
            this.SourceComposerId = sourceComposerId;
            this.DuplicateComposerId = duplicateComposerId;
            this.DuplicateScriptId = duplicateScriptId;
            this.DuplicateGraphColumnId = duplicateGraphColumnId;
        }

        public Guid SourceComposerId { get; set; }

        public Guid DuplicateComposerId { get; set; }

        public Guid DuplicateScriptId { get; set; }

        public Guid DuplicateGraphColumnId { get; set; }
    }
}
