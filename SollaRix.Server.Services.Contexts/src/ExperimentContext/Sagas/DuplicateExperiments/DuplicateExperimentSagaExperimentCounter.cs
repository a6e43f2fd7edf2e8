/*
 * A read-model response holding one integer experiment counter next to the response id and version
 * number passed to ResponseBase.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateExperiments {
    using System;
    using SollaRix.Server.Contract.Infrastructure.Queries;

    public class DuplicateExperimentSagaExperimentCounter : ResponseBase {
        public int ExperimentCounter { get; set; }

        public DuplicateExperimentSagaExperimentCounter (Guid responseId, long versionNumber, int experimentCounter) : base(responseId, versionNumber) {
            this.ExperimentCounter = experimentCounter;
        }
    }
}
