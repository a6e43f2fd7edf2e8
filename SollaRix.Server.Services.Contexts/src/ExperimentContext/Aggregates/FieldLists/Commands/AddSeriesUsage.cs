/*
 * Command sent to the field list aggregate with a series id and an axis field id; it implements
 * ISeriesId and carries the same two ids as SeriesUsageAdded.
 */
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators.Components;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Commands
{
    [BelongsToAggregate(typeof(FieldListAggregate), false)]
    public class AddSeriesUsage : CommandBase, ISeriesId
    {
        public Guid SeriesId { get; set; }

        public Guid AxisFieldId { get; set; }
    }
}
