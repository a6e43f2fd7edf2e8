/*
 * Names one composer field with its id, unit and ComposerFieldType; ComposerFieldList groups these
 * fields.
 */
using System;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Composers;

public class ComposerField
{
    public Guid FieldId { get; set; }
    public string Name { get; set; }
    public string Unit { get; set; }
    public ComposerFieldType FieldType { get; set; }
}
