namespace SollaRix.Server.Contract.Notification.Graph;

/// <summary>
/// How a graph is shown: expanded or not, linked to its column, the selected axis units, which
/// series are visible and the diagram options. Charts start expanded, with empty unit selections
/// and no series visibility entries. Read models and client messages carry this contract copy;
/// the graph aggregates (SollaRix.Server.Services.Contexts) keep their own event type of the same shape.
/// </summary>
public class GraphLayoutSettings
{
    public bool IsExpanded { get; set; } = true;

    public bool IsLinked { get; set; }

    public string SelectedYAxisUnit { get; set; } = string.Empty;

    public string SelectedXAxisUnit { get; set; } = string.Empty;

    public Dictionary<string, bool> SeriesVisibleList { get; set; } = new();

    public DiagramOptions DiagramOptions { get; set; } = new();
}
