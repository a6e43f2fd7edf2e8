/*
 * Snapshot-side axis with name, unit and field type, filled by GraphColumnTemplateAggregate from
 * each AxisTemplate while hydrating.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Aggregate
{
    public class AxisTemplateEntity
    {
        public string? Name { get; set; }

        public string? Unit { get; set; }

        public FieldTypeEnum FieldType { get; set; }
    }
}
