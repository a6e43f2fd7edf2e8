/*
 * Event recording that an experiment started. It carries the experiment's name, reference id,
 * creation time and cell groups, and whether hardware data reduction is on.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment
{

    public class ExperimentStarted : EventBase
    {
        public string ExperimentName { get; set; }
        public string ExperimentRefId { get; set; }
        public DateTimeOffset ExperimentCreated { get; set; }
        public IList<CellGroup> CellGroups { get; set; }
        public bool HardwareDataReductionEnabled { get; set; }
    }
}
