/*
 * Holds one series of a graph template inside the snapshot; the created-event hydrator builds a
 * new instance per event series and sets every member, so these defaults only matter for instances
 * built elsewhere.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Events;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Aggregate
{
    /// <summary>
    /// Snapshot copy of SeriesTemplate; both shapes must keep the same members for hydration to map
    /// them.
    /// </summary>
    public class SeriesTemplateEntity
    {
        public string Name { get; set; } = string.Empty;

        public int ArgbColor { get; set; }

        public PlotTypeEnum PlotType { get; set; }

        /// <summary>
        /// XAxis and YAxis both default to a Decimal axis with empty name and unit; hydration
        /// replaces each with a new copy.
        /// </summary>
        public AxisTemplateEntity XAxis { get; set; } = new AxisTemplateEntity { FieldType = FieldTypeEnum.Decimal, Name = string.Empty, Unit = string.Empty };

        public AxisTemplateEntity YAxis { get; set; } = new AxisTemplateEntity { FieldType = FieldTypeEnum.Decimal, Name = string.Empty, Unit = string.Empty };

        public List<AxisTemplateEntity> YAxisAttributeTemplates { get; set; } = new List<AxisTemplateEntity>();
    }
}
