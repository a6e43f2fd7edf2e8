/*
 * One graph in a column template: its name, its field list name, its series templates and its
 * layout settings; the last two are created by default rather than left null.
 */
using System.Collections.Generic;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Events;

public class GraphTemplate
{
    public string Name { get; set; }
    public string FieldListName { get; set; }
    public List<SeriesTemplate> Series { get; set; } = new List<SeriesTemplate>();
    public GraphLayoutSettings LayoutSettings { get; set; } = new GraphLayoutSettings();
}
