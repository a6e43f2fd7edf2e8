/*
 * Describes a script by its id, a long version number, a name, a description, a ushort array body,
 * a graph column id and its default field lists.
 */
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events;

public interface IComposerScript
{
    Guid ScriptId { get; set; }
    long VersionNumber { get; set; }
    string Name { get; set; }
    string Description { get; set; }
    ushort[] Body { get; set; }
    Guid GraphColumnId { get; set; }
    IList<DefaultComposerFieldList> FieldLists { get; set; }
}
