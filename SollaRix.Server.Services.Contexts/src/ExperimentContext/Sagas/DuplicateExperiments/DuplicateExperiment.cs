/*
 * Command requesting an experiment duplicate, carrying the new experiment's id and an init-only
 * Name exposed through IDuplicateExperimentName.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateExperiments.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateExperiments
{
    public class DuplicateExperiment : CommandBase, IDuplicateExperimentName
    {
        public Guid DuplicateExperimentId { get; init; }
        public string Name { get; init; }
    }
}
