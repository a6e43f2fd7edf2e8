/*
 * Event with no data of its own, so only its type and whatever EventBase holds convey meaning.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Events
{
	public class AllSeriesRebuildTriggered : EventBase
	{
	}
}
