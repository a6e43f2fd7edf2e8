/*
 * Event with no payload of its own beyond whatever EventBase defines.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment
{
    public class ExperimentDeleted : EventBase
    {
    }
}
