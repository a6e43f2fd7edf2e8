/*
 * Event type with no payload of its own beyond what EventBase carries.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment
{
    public class DuplicateExperimentFinished : EventBase
    {
    }
}
