/*
 * Event carrying only the new description string, on top of what EventBase holds.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment
{
    public class ExperimentDescriptionChanged : EventBase
    {

        public string Description { get; set; }
    }
}
