/*
 * Describes one field of a graph column template field list: its id, name, unit and field type,
 * all set by the constructor and still writable afterwards.
 */
using System;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.GraphColumnTemplates;

public class GraphColumnTemplateField
{
    public GraphColumnTemplateField(Guid fieldId, 
                                    string name,
                                    string unit, 
                                    FieldTypeEnum fieldType)
    {
        FieldId = fieldId;
        Name = name;
        Unit = unit;
        FieldType = fieldType;
    }
    public Guid FieldId { get; set; }

    public string Name { get; set; }

    public string Unit { get; set; }


    public FieldTypeEnum FieldType { get; set; }
}
