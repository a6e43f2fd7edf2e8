/*
 * A read-model response that records one experiment duplication: the old experiment id, the
 * duplicate experiment's id and a mapping between cell group ids.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateExperiments {
    using System;
    using System.Collections.Generic;
    using SollaRix.Server.Contract.Infrastructure.Queries;

    public class DuplicateExperimentSagaEntity : ResponseBase {
        public DuplicateExperimentSagaEntity(
            Guid responseId,
            long versionNumber,
            Guid oldExperimentId,
            Guid duplicateExperimentId,
            Dictionary<Guid, Guid> cellGroupMapping)
            : base(responseId, versionNumber) {
            this.OldExperimentId = oldExperimentId;
            this.DuplicateExperimentId = duplicateExperimentId;
            // The dictionary reference is stored as is, not copied, so later changes the caller
            // makes to it are visible here, and null is accepted.
            this.CellGroupMapping = cellGroupMapping;
        }

        public Guid OldExperimentId { get; set; }

        public Guid DuplicateExperimentId { get; set; }

        public Dictionary<Guid, Guid> CellGroupMapping { get; set; }
    }
}
