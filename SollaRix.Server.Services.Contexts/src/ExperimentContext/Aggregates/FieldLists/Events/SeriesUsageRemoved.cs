/*
 * Event carrying only the series id; no axis field id is recorded.
 */
using SollaRix.Server.Contract.Infrastructure;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Events
{
    public class SeriesUsageRemoved : EventBase
    {
        public Guid SeriesId { get; set; }
    }
}
