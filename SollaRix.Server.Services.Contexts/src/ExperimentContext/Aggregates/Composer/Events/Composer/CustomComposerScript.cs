/*
 * Script data for a custom composer: id, version number, name, a body of 16-bit values,
 * description, graph column id and field lists; it implements IComposerScript but does not derive
 * from EventBase.
 */
using System;
using System.ComponentModel.DataAnnotations;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using System.Collections.Generic;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;

public class CustomComposerScript : IComposerScript
{
    public Guid ScriptId { get; set; }

    public Int64 VersionNumber { get; set; }

    public string Name { get; set; }
    
    public ushort[] Body { get; set; }

    public string Description { get; set; }

    public Guid GraphColumnId { get; set; }
    
    public IList<DefaultComposerFieldList> FieldLists { get; set; }
}
