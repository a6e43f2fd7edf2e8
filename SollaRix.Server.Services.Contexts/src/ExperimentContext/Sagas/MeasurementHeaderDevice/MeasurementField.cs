/*
 * Gives a measurement field value equality on Name, Unit and FieldType, compared
 * case-insensitively under the invariant culture, so fields differing only in letter case or Id
 * are equal; GetHashCode hashes the same three values the same way so equal fields share a hash.
 */
using System;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.MeasurementHeaderDevice;

public class MeasurementField: IEquatable<MeasurementField>
{
    public string? Name { get; set; }   
    
    public string? Unit { get; set; }   
    
    public string? FieldType { get; set; }   
    
    /// <summary>
    /// Id takes no part in equality or hashing.
    /// </summary>
    public Guid Id { get; set; }
    
    public bool Equals(MeasurementField? other)
    {
        if (ReferenceEquals(null, other))
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        return string.Equals(Name, other.Name, StringComparison.InvariantCultureIgnoreCase) && string.Equals(Unit, other.Unit, StringComparison.InvariantCultureIgnoreCase) && string.Equals(FieldType, other.FieldType, StringComparison.InvariantCultureIgnoreCase);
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

        // An exact runtime type match is required, so a subclass instance never equals a base
        // instance here even with matching values.
        return obj.GetType() == GetType() && Equals((MeasurementField)obj);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // A null property contributes 0, and unchecked lets the 397 multiplications wrap on
            // overflow instead of throwing.
            var hashCode = Name != null ? Name.GetHashCode(StringComparison.InvariantCultureIgnoreCase) : 0;
            hashCode = (hashCode * 397) ^ (Unit != null ? Unit.GetHashCode(StringComparison.InvariantCultureIgnoreCase) : 0);
            hashCode = (hashCode * 397) ^ (FieldType != null ? FieldType.GetHashCode(StringComparison.InvariantCultureIgnoreCase) : 0);
            return hashCode;
        }
    }

    public static bool operator ==(MeasurementField? left, MeasurementField? right)
    {
        // The static object.Equals returns true for two nulls, false when only one is null, and
        // otherwise calls the virtual Equals.
        return Equals(left, right);
    }

    public static bool operator !=(MeasurementField? left, MeasurementField right)
    {
        return !Equals(left, right);
    }
}   
