/*
 * Event carrying the name, description, reference id and hardware data reduction flag of a new
 * experiment, on top of EventBase.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment
{
    public class ExperimentCreated : EventBase
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string RefId { get; set; }
        public bool HardwareDataReductionEnabled { get; set; }
    }
}
