/*
 * Layout state of one graph in the snapshot. The defaults give an unlinked, expanded graph with
 * empty axis units, no visibility entries and default diagram options; hydration overwrites every
 * property.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Aggregate
{
    public class GraphLayoutSettingsEntity
    {
        public bool IsLinked { get; set; } = false;

        public bool IsExpanded { get; set; } = true;

        public string SelectedYAxisUnit { get; set; } = string.Empty;

        public string SelectedXAxisUnit { get; set; } = string.Empty;

        public Dictionary<string, bool> SeriesVisibleList { get; set; } = new Dictionary<string, bool>();

        public DiagramOptionsEntity DiagramOptions { get; set; } = new DiagramOptionsEntity();
    }
}
