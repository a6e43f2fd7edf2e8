/*
 * Event recording a new simple execution state for one cell group, using the same state type as
 * the group and cell records.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Events;

public class StateChangedCellGroupExecution : EventBase
{
    public Guid CellGroupId { get; set; }

    public ExperimentExecutionSimpleState State { get; set; }
}
