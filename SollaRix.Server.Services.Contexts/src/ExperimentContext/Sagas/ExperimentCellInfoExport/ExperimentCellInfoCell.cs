/*
 * Holds one experiment cell's build number, electrode weights, tag and scripts for export, with
 * equality and hashing based only on the cell id.
 */
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentCellInfoExport;

public class ExperimentCellInfoCell
{
    public ExperimentCellInfoCell(Guid experimentCellId)
    {
        ExperimentCellId = experimentCellId;
    }

    public Guid ExperimentCellId { get; init; }

    public int BuildNumber { get; set; }

    public decimal Electrode1Weight { get; set; }

    public decimal Electrode2Weight { get; set; }

    public string CellTag { get; set; }

    /// <summary>
    /// Starts as an empty list so scripts can be added without a null check.
    /// </summary>
    public IList<ExperimentCellInfoScript> Scripts { get; set; } = new List<ExperimentCellInfoScript>();

    #region Equals

    private bool Equals(ExperimentCellInfoCell other)
    {
        return ExperimentCellId.Equals(other.ExperimentCellId);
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

        // Requires an exact type match, so a derived instance with the same id is not equal.
        return obj.GetType() == GetType() && Equals((ExperimentCellInfoCell)obj);
    }

    public override int GetHashCode()
    {
        return ExperimentCellId.GetHashCode();
    }
    
    public static bool operator ==(ExperimentCellInfoCell left, ExperimentCellInfoCell right)
    {
        // The static object.Equals handles nulls before reaching the override, so two nulls
        // compare equal.
        return Equals(left, right);
    }
    
    public static bool operator !=(ExperimentCellInfoCell left, ExperimentCellInfoCell right)
    {
        return !Equals(left, right);
    }

    #endregion
}
