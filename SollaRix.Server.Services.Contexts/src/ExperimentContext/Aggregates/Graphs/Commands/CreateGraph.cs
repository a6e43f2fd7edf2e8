/*
 * Command that creates a graph aggregate, marked by creating: true. It carries a name exposed
 * through IName, a graph column id, a script id and a flag for graph-column graphs.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Commands;

[BelongsToAggregate(typeof(GraphAggregate),creating:true)]
public class CreateGraph : CommandBase, IName
{
    public bool IsGraphColumnGraph { get; set; }
    public string Name { get; set; }
    public Guid GraphColumnId { get; set; }
    public Guid ScriptId { get; set; }
}
