/*
 * A read-model response carrying one experiment name; the duplicate-name validator reads these to
 * find names already in use.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateExperiments {
    using System;
    using SollaRix.Server.Contract.Infrastructure.Queries;

    public class DuplicateExperimentSagaExperiment : ResponseBase {
        public string Name { get; set; }

        public DuplicateExperimentSagaExperiment(Guid responseId, long versionNumber, string name) : base(responseId, versionNumber) {
            this.Name = name;
        }
    }
}
