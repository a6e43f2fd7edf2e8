/*
 * Event-side description of one series in a graph template, converted by the aggregate's hydrator
 * into a SeriesTemplateEntity.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Events
{
    public class SeriesTemplate
    {
        public string Name { get; set; } = string.Empty;

        public int ArgbColor { get; set; }

        public PlotTypeEnum PlotType { get; set; }

        /// <summary>
        /// Both axis defaults are Decimal with empty name and unit, so the hydrator can read them
        /// without null checks unless a caller assigns null.
        /// </summary>
        public AxisTemplate XAxis { get; set; } = new AxisTemplate {FieldType = FieldTypeEnum.Decimal, Name = string.Empty, Unit = string.Empty };

        public AxisTemplate YAxis { get; set; } = new AxisTemplate { FieldType = FieldTypeEnum.Decimal, Name = string.Empty, Unit = string.Empty };

        public List<AxisTemplate> YAxisAttributeTemplates { get; set; } = new List<AxisTemplate>();
    }
}
