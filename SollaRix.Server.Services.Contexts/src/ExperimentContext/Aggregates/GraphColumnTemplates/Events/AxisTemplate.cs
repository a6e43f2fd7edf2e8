/*
 * Describes one graph axis by its name, its unit and a field type taken from the field list
 * contract.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Events;

public class AxisTemplate
{
    public string Name { get; set; }
    public string Unit { get; set; }
    public FieldTypeEnum FieldType { get; set; }
}
