using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregates.Graphs.Events;

/// <summary>
/// A graph column's or a graph's version moved on (Identification.TypeName tells which), so the
/// cell grids that show it update the version they hold.
/// </summary>
public class GraphColumnAggregateVersionIncremented : EventBase
{
}
