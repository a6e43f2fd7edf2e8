/*
 * Event pairing a series id with an axis field id, the same two values as the AddSeriesUsage
 * command.
 */
using SollaRix.Server.Contract.Infrastructure;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Events
{
    public class SeriesUsageAdded : EventBase
    {
        public Guid SeriesId { get; set; }

        public Guid AxisFieldId { get; set; }
    }
}
