/*
 * Event carrying only the new RefId string, added to EventBase's members.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment
{
    public class ExperimentRefIdChanged : EventBase
    {
        public string RefId { get; set; }
    }
}
