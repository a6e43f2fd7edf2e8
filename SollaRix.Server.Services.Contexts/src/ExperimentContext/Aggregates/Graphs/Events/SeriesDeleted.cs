/*
 * Event payload naming a deleted series by series id, graph column id and field list id.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Events;

public class SeriesDeleted : EventBase
{
    public Guid GraphColumnId { get; set; }

    public Guid SeriesId { get; set; }

    public Guid FieldListId { get; set; }
}
