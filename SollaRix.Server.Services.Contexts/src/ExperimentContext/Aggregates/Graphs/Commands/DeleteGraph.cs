/*
 * Graph aggregate command that deletes a graph, identified only by its graph column id.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Commands;

[BelongsToAggregate(typeof(GraphAggregate))]
public class DeleteGraph : CommandBase
{
    public Guid GraphColumnId { get; set; }
}
