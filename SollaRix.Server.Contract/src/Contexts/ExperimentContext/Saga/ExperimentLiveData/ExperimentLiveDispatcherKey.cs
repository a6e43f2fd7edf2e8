/*
 * Keys live-data dispatch by experiment, composer and experiment cell with value equality, so
 * separately built keys holding the same three Guids compare equal. The typed Equals compares the
 * fields; the object overload and both operators reach it through object.Equals.
 */
namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Saga.ExperimentLiveData;

public class ExperimentLiveDispatcherKey : IEquatable<ExperimentLiveDispatcherKey>
{
    public ExperimentLiveDispatcherKey(Guid experimentId, Guid composerId, Guid experimentCellId)
    {
        ExperimentId = experimentId;
        ComposerId = composerId;
        ExperimentCellId = experimentCellId;
    }

    public Guid ExperimentId { get; }

    public Guid ComposerId { get; }

    public Guid ExperimentCellId { get; }

    public bool Equals(ExperimentLiveDispatcherKey other)
    {
        // Inside this class == is the overloaded operator; object.Equals(other, null) is true only
        // for a null argument, so this does not recurse.
        if (other == null)
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        if (ExperimentId.Equals(other.ExperimentId) &&
            ComposerId.Equals(other.ComposerId))
        {
            return ExperimentCellId.Equals(other.ExperimentCellId);
        }

        return false;
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        // An exact runtime type match is required, so a derived instance never equals a base one.
        if (obj.GetType() != this.GetType())
        {
            return false;
        }

        return Equals((ExperimentLiveDispatcherKey)obj);
    }

    public override int GetHashCode()
    {
        // Multiplication binds before XOR, and ExperimentCellId is left out: keys differing only
        // by cell share a hash but stay unequal.
        return ExperimentId.GetHashCode() * 397 ^ ComposerId.GetHashCode();
    }

    public static bool operator ==(ExperimentLiveDispatcherKey left, ExperimentLiveDispatcherKey right)
    {
        return object.Equals(left, right);
    }

    public static bool operator !=(ExperimentLiveDispatcherKey left, ExperimentLiveDispatcherKey right)
    {
        return !object.Equals(left, right);
    }
}
