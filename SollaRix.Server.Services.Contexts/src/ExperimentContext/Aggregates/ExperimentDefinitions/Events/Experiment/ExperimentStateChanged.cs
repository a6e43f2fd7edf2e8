/*
 * Event recording whether the experiment definition is ready to be started.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment
{
    public class ExperimentStateChanged : EventBase
    {
        public bool IsExperimentDefinitionReadyForStart { get; set; }
    }
}
