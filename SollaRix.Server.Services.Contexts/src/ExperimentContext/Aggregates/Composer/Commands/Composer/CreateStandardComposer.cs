/*
 * Defines the payloads used to create a composer. CreateStandardComposer is a CommandBase carrying
 * name, description, owner ids, safety limits and an AttachDefaultComposerScript, which nests
 * field lists that in turn nest fields. CreateDefaultComposer does not derive from CommandBase and
 * declares its own version, aggregate and correlation ids, with an AttachCustomComposerScript
 * instead. None of these classes carries the BelongsToAggregate attribute that the other commands
 * here use. Every property is publicly settable and none has an initializer, so reference members
 * stay null until assigned.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Composer.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;

public class CreateStandardComposer : CommandBase
{
    public string Description { get; set; }
    public string Name { get; set; }
    public AttachDefaultComposerScript Script { get; set; }
    public bool IsExperimentComposer { get; set; }
    public Guid CellGroupId { get; set; }
    public Guid ExperimentId { get; set; }
    /// <summary>
    /// Same nullable limit and SiPrefixEnum pairs as ChangeSafetyLimits, but this class does not
    /// implement ISafetyLimits; DelayCount defaults to 0.
    /// </summary>
    public decimal? MaxLimitV12 { get; set; }
    public SiPrefixEnum? SiPrefixMaxLimitV12 { get; set; }
    public decimal? MinLimitV12 { get; set; }
    public SiPrefixEnum? SiPrefixMinLimitV12 { get; set; }
    public decimal? LimitI { get; set; }
    public SiPrefixEnum? SiPrefixLimitI { get; set; }
    public int DelayCount { get; set; }
}

/// <summary>
/// Standalone class, not a CommandBase, so it declares VersionNumber, AggregateId and CorrelationId
/// itself.
/// </summary>
public class CreateDefaultComposer
{
    public long VersionNumber { get; set; }
    public Guid AggregateId { get; set; }

    public Guid CorrelationId { get; set; }

    public string Description { get; set; }

    public string Name { get; set; }

    /// <summary>
    /// Takes the custom script shape, which has a Hash but no field lists, unlike the default
    /// script used by CreateStandardComposer.
    /// </summary>
    public AttachCustomComposerScript Script { get; set; }

    public bool IsExperimentComposer { get; set; }

    public Guid CellGroupId { get; set; }

    public Guid ExperimentId { get; set; }
}

/// <summary>
/// Script shape attached on standard creation; the body is a ushort array and the field lists go
/// one level deeper into AttachDefaultComposerField entries.
/// </summary>
public class AttachDefaultComposerScript
{
    public Guid ScriptId { get; set; }
    public long VersionNumber { get; set; }

    public string Name { get; set; }

    public ushort[] Body { get; set; }

    public string Description { get; set; }

    public Guid GraphColumnId { get; set; }

    /// <summary>
    /// Mutable IList with no initializer, so it is null unless the sender fills it.
    /// </summary>
    public IList<AttachDefaultComposerFieldList> FieldLists { get; set; }
}

/// <summary>
/// Custom script shape: adds a Hash string beside the body and has no field lists.
/// </summary>
public class AttachCustomComposerScript
{
    public Guid ScriptId { get; set; }
    public long VersionNumber { get; set; }

    public string Name { get; set; }

    public ushort[] Body { get; set; }

    public string Hash { get; set; }

    public string Description { get; set; }

    public Guid GraphColumnId { get; set; }
}

public class AttachDefaultComposerField
{
    public Guid FieldId { get; set; }
    public string Name { get; set; }
    public string Unit { get; set; }
    public AttachDefaultComposerFieldType FieldType { get; set; }
}

public class AttachDefaultComposerFieldList
{
    public Guid FieldListId { get; set; }
    public long VersionNumber { get; set; }
    public string Name { get; set; }
    public AttachDefaultComposerFieldListType FieldListType { get; set; }
    /// <summary>
    /// Also null until assigned, the same as FieldLists on the script.
    /// </summary>
    public IList<AttachDefaultComposerField> Fields { get; set; }
}
