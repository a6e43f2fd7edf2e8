/*
 * Lists list additions, list removals, changes and unsets for mapping.
 */
namespace SollaRix.Server.Utils.Common.Mapping;

public enum MappingAction
{
    AddedToList,
    RemovedFromList,
    Changed,
    Unset,
}
