/*
 * Treats a list of measurement fields as equal to another when both hold the same fields in any
 * order, judged by MeasurementField equality, while FieldListId, FileName, Time and MsgCount are
 * ignored. Equals and GetHashCode both sort by Name first so stored order does not matter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.MeasurementHeaderDevice;

public class MeasurementFieldList : IEquatable<MeasurementFieldList>
{
    public List<MeasurementField> MeasurementFields { get; set; } = new();
    
    /// <summary>
    /// Newtonsoft.Json skips this property, so the id is neither written nor read during
    /// serialization.
    /// </summary>
    [JsonIgnore]
    public Guid FieldListId { get; set; }
    
    public string? FileName { get; set; }

    public string? Time { get; set; }
    
    public string? MsgCount { get; set; }

    public bool Equals(MeasurementFieldList? other)
    {
        if (ReferenceEquals(null, other))
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // Lists of different lengths fail SequenceEqual; each sorted pair is compared with
        // MeasurementField.Equals.
        return MeasurementFields
            .OrderBy(item => item.Name)
            .SequenceEqual(other.MeasurementFields.OrderBy(item => item.Name));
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

        if (obj.GetType() != GetType())
        {
            return false;
        }

        return Equals((MeasurementFieldList)obj);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // Multiplication binds tighter than XOR, so for fields hashing to h1 then h2 the
            // result is h1 * 397 ^ h2; an empty list hashes to 0.
            return MeasurementFields
                .OrderBy(item => item.Name)
                .Aggregate(0, (current, field) => current * 397 ^ (field != null ? field.GetHashCode() : 0));
        }
    }

    public static bool operator ==(MeasurementFieldList? left, MeasurementFieldList? right)
    {
        return Equals(left, right);
    }

    public static bool operator !=(MeasurementFieldList? left, MeasurementFieldList? right)
    {
        return !Equals(left, right);
    }
}
