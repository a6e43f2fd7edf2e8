/*
 * One graph in a column template: its name, the field list name it refers to, its series and its
 * layout, with Series and LayoutSettings non-null by default.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Aggregate
{
    public class GraphTemplateEntity
    {
        public string? Name { get; set; }

        public string? FieldListName { get; set; }

        public List<SeriesTemplateEntity> Series { get; set; } = new List<SeriesTemplateEntity>();

        public GraphLayoutSettingsEntity LayoutSettings { get; set; } = new GraphLayoutSettingsEntity();
    }
}
