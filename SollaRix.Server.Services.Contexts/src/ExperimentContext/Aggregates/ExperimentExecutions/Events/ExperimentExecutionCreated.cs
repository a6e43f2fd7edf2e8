/*
 * Event counterpart of the creation command, carrying the same experiment fields and the same
 * group, cell and script tree as event types.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Events;

public class ExperimentExecutionCreated : EventBase
{
    public string ExperimentName { get; set; }

    public string ExperimentRefId { get; set; }

    public DateTimeOffset ExperimentCreated { get; set; }

    public IList<CellGroupCreated> CellGroups { get; set; }
    
    public bool HardwareDataReductionEnabled { get; set; }
}
