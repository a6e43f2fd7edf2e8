using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Graphs;

/// <summary>
/// Read model for Graph projection.
/// </summary>
public class Graph : ResponseBase
{
    /// <summary>
    /// Constructor for Graph.
    /// </summary>
    /// <param name="responseId"></param>
    /// <param name="versionNumber"></param>
    /// <param name="name"></param>
    /// <param name="isGraphColumnGraph"></param>
    public Graph(Guid responseId, long versionNumber, string name, bool isGraphColumnGraph)
        : base(responseId, versionNumber)
    {
        // Series starts as an empty list rather than null, so series can be added directly after
        // construction.
        Series = new List<Series>();
        Name = name;
        // No null check on name; the value is stored as given.
        IsGraphColumnGraph = isGraphColumnGraph;
    }

    /// <summary>
    /// Name of the graph model.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Graph model is tied as a graph column option of an experiment group.
    /// </summary>
    public bool IsGraphColumnGraph { get; set; }

    /// <summary>
    /// List of graph model series.
    /// </summary>
    public IList<Series> Series { get; set; }
}
