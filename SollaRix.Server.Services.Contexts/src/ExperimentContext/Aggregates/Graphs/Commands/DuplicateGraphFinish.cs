/*
 * Graph aggregate command carrying only a graph column id, which init lets callers set only during
 * object creation.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Commands;

[BelongsToAggregate(typeof(GraphAggregate))]
public class DuplicateGraphFinish : CommandBase
{
    public Guid GraphColumnId { get; init; }
}
