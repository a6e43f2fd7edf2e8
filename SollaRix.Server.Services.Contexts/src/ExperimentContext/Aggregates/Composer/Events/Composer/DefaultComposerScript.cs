/*
 * Script data for a default composer with the same members as CustomComposerScript; both implement
 * IComposerScript, so the Script property of DefaultComposerCreated or StandardComposerCreated can
 * hold either.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;

public class DefaultComposerScript : IComposerScript
{
    public Guid ScriptId { get; set; }

    public Int64 VersionNumber { get; set; }

    public string Name { get; set; }
    
    public ushort[] Body { get; set; }

    public string Description { get; set; }

    public Guid GraphColumnId { get; set; }

    public IList<DefaultComposerFieldList> FieldLists { get; set; }
}
