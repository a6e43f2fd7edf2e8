/*
 * Holds one graph's id as an entry in a graph column's ordered list.
 */
using System;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate;

public class GraphEntity
{
    public Guid GraphId { get; set; } = new();
}
