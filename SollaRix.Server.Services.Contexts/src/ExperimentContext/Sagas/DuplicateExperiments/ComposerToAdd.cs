/*
 * Holds one entry pairing a source composer and cell group, which are fixed at construction, with
 * a new id, execution order and name that can be changed later. Equality, hashing and both
 * operators use only the two fixed ids. Entries for the same pair therefore count as equal
 * whatever their other values.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateExperiments;

public class ComposerToAdd : IEquatable<ComposerToAdd>
{
    public ComposerToAdd(Guid composerId, Guid cellGroupId, Guid newComposerId, int executionOrder, string composerName)
    {
        ComposerId = composerId;
        CellGroupId = cellGroupId;
        NewComposerId = newComposerId;
        ExecutionOrder = executionOrder;
        ComposerName = composerName;
    }


    public Guid ComposerId { get; }
    public Guid CellGroupId { get; }
    public Guid NewComposerId { get; set; }
    public int ExecutionOrder { get; set; }
    public string ComposerName { get; set; }

    public bool Equals(ComposerToAdd? other)
    {
        if (ReferenceEquals(null, other))
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // Two entries with equal ComposerId and CellGroupId are equal even when NewComposerId,
        // ExecutionOrder or ComposerName differ, so a hash set keeps only one per pair.
        return ComposerId.Equals(other.ComposerId) && CellGroupId.Equals(other.CellGroupId);
    }

    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(null, obj))
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        // The exact type check means an instance of a derived class never equals a plain
        // ComposerToAdd.
        return obj.GetType() == GetType() && Equals((ComposerToAdd)obj);
    }

    public override int GetHashCode()
    {
        // Both hashed properties are get-only, so the hash stays stable while the mutable
        // properties change inside a set or dictionary.
        return HashCode.Combine(ComposerId, CellGroupId);
    }

    public static bool operator ==(ComposerToAdd left, ComposerToAdd right)
    {
        // The static object.Equals handles nulls first, so two null operands compare equal.
        return Equals(left, right);
    }

    public static bool operator !=(ComposerToAdd left, ComposerToAdd right)
    {
        return !Equals(left, right);
    }
}
