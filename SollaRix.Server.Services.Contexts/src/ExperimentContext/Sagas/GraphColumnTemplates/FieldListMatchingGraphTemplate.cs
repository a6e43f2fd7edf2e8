/*
 * Holds a field list's name and id and whether a graph template was applied.
 */
using System;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.GraphColumnTemplates;

public class FieldListMatchingGraphTemplate
{
    public string FieldListName { get; set; }
    public Guid FieldListId { get; set; }
    public bool GraphTemplateApplied { get; set; }
}
