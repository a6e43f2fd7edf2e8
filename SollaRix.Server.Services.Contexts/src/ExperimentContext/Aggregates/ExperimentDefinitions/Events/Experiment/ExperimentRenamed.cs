/*
 * Event carrying only the new Name string, added to EventBase's members.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment
{
    public class ExperimentRenamed : EventBase
    {
        public string Name { get; set; }
    }
}
