using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate.Models;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Events
{
	/// <summary>
	/// Carries no data: the event itself is the signal to rebuild every series.
	/// </summary>
	public class AllSeriesRebuildTriggered : EventBase
	{
	}
}
