/*
 * Describes a composer script: version, id, name, description, type and its field lists. Every
 * property is init-only, so it can be set only in an object initializer.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Composers;

public class ComposerScript
{
    public long VersionNumber { get; init; }
    public Guid ScriptId { get; init; }
    public string Name { get; init; }
    public string Description { get; init; }
    public ScriptTypeEnum ScriptType { get; init; }
    public IList<ComposerFieldList> FieldLists { get; init; }
}
