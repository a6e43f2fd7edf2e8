/*
 * Layout state of one graph: expanded and linked flags, selected axis units, per-series visibility
 * keyed by string, and diagram options. The defaults give an expanded graph whose reference
 * members are not null.
 */
using System.Collections.Generic;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Events;

public class GraphLayoutSettings
{
    public bool IsExpanded { get; set; } = true;
    public bool IsLinked { get; set; }
    public string SelectedYAxisUnit { get; set; } = string.Empty;
    public string SelectedXAxisUnit { get; set; } = string.Empty;
    public Dictionary<string, bool> SeriesVisibleList { get; set; } = new Dictionary<string, bool>();
    public DiagramOptions DiagramOptions { get; set; } = new DiagramOptions();
}
