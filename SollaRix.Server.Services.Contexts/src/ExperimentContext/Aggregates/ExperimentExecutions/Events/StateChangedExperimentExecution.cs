/*
 * Event recording a new simple execution state for the experiment execution as a whole, with no
 * group or cell id.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Events;

public class StateChangedExperimentExecution : EventBase
{
    public ExperimentExecutionSimpleState State { get; set; }
}
