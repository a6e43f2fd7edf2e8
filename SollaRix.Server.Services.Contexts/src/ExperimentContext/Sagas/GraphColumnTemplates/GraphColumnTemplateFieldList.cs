/*
 * Read-model entry for a named field list of a given type, stored in the
 * GraphColumnTemplateFieldLists collection and holding the list's template fields.
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList;
using SollaRix.Server.Contract.Infrastructure.Queries;


namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.GraphColumnTemplates;


[CollectionName("GraphColumnTemplateFieldLists")]
public class GraphColumnTemplateFieldList : ResponseBase
{
    public GraphColumnTemplateFieldList(Guid responseId, long versionNumber, string name, FieldListTypeEnum fieldListType) : base(
        responseId, versionNumber)
    {
        FieldListType = fieldListType;
        // Fields starts as an empty list, so entries can be added right after construction.
        Fields = new List<GraphColumnTemplateField>();
        Name = name;
    }

    public string Name { get; set; }
    public IList<GraphColumnTemplateField> Fields { get; set; }
    public FieldListTypeEnum FieldListType { get; set; }
}
