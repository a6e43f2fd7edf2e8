/*
 * Five coarse execution states, from None (0) through Starting, Started and Stopping to Stopped
 * (4).
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate;

public enum ExperimentExecutionSimpleState
{
    None,
    Starting,
    Started,
    Stopping,
    Stopped
}
