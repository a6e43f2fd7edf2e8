/*
 * Two data shapes used by the composer scripts' FieldLists: a versioned, named and typed list of
 * fields, and a single field with a name, unit and type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;

public class DefaultComposerFieldList
{
    public Guid FieldListId { get; set; }
    
    public Int64 VersionNumber { get; set; }

    public string Name { get; set; }
    
    public DefaultComposerFieldListType FieldListType { get; set; }
    
    public IList<DefaultComposerField> Fields { get; set; }
}

/// <summary>
/// One entry of a field list, with a unit string beside its name and type.
/// </summary>
public class DefaultComposerField
{
    public Guid FieldId { get; set; }

    public string Name { get; set; }

    public string Unit { get; set; }
    
    public DefaultComposerFieldType FieldType { get; set; }
}
