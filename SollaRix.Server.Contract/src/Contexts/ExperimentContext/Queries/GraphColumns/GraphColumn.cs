/*
 * Query response for a named column of graphs; the constructor starts Graphs as an empty list that
 * is filled afterwards.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.GraphColumns;

public class GraphColumn : ResponseBase
{
    public GraphColumn(Guid responseId, long versionNumber, string name) : base(responseId, versionNumber)
    {
        Name = name;
        Graphs = new List<Graph>();
    }

    public string Name { get; set; }

    public IList<Graph> Graphs { get; set; }
}
