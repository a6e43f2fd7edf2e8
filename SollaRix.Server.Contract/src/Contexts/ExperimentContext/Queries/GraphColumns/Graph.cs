/*
 * Describes one graph within a graph column: its id, its name, its position in the list and its
 * layout settings.
 */
using SollaRix.Server.Contract.Notification.Graph;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.GraphColumns;

public class Graph
{
    public Guid GraphId { get; set; }

    public string Name { get; set; }

    public int PositionInList { get; set; }

    public GraphLayoutSettings LayoutSettings { get; set; }

}
