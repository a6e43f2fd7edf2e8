/*
 * Holds the progress of one script within an experiment cell, as a versioned response that carries
 * the experiment, cell, composer and script IDs, a state and a percentage. Equality and hashing
 * compare only the base response and the cell, composer and experiment IDs; ScriptId, Percentage
 * and State are ignored.
 */
using System;

using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Streams.LiveData.Data;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentScriptProgress;

public class ExperimentScriptProgress : ResponseBase, IEquatable<ExperimentScriptProgress>
{
    /// <summary>
    /// Percentage is not set here, so a new instance starts at 0.
    /// </summary>
    public ExperimentScriptProgress(Guid responseId, long versionNumber, Guid experimentId, Guid experimentCellId, Guid composerId, Guid scriptId, ScriptState state) :
        base(responseId, versionNumber)
    {
        ScriptId = scriptId;
        State = state;
        ExperimentCellId = experimentCellId;
        ComposerId = composerId;
        ExperimentId = experimentId;
    }

    public Guid ExperimentCellId { get; set; }

    public Guid ComposerId { get; set; }

    public Guid ExperimentId { get; set; }

    public Guid ScriptId { get; set; }

    public decimal Percentage { get; set; }

    public ScriptState State { get; set; }

    public bool Equals(ExperimentScriptProgress other)
    {

        if (other is null)
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // Equality is decided by the base response and three IDs, so two progress updates
        // differing only in script, state or percentage compare equal.
        if (base.Equals(other))
        {
            if (ExperimentCellId.Equals(other.ExperimentCellId))
            {
                if (ComposerId.Equals(other.ComposerId))
                {
                    if (ExperimentId.Equals(other.ExperimentId))
                    {
                        return true;
                    }

                }

            }
        }

        return false;

    }

    public override bool Equals(object obj)
    {

        if (obj is null)
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        // Requiring the exact runtime type keeps this symmetric: a derived instance never equals a
        // base instance.
        if (obj.GetType() != GetType())
        {
            return false;
        }
        
        return Equals((ExperimentScriptProgress)obj);

    }

    public override int GetHashCode()
    {
        // Unchecked lets the multiply-by-397 chain wrap on overflow; it mixes the same fields
        // Equals compares, so equal objects hash alike.
        unchecked
        {
            var hashCode = base.GetHashCode();
            hashCode = (hashCode * 397) ^ ExperimentCellId.GetHashCode();
            hashCode = (hashCode * 397) ^ ComposerId.GetHashCode();
            hashCode = (hashCode * 397) ^ ExperimentId.GetHashCode();
            return hashCode;
        }
    }

    public static bool operator ==(ExperimentScriptProgress left, ExperimentScriptProgress right)
    {

        // The static object.Equals returns true for two nulls and false for one null before
        // calling the override.
        return Equals(left, right);

    }

    public static bool operator !=(ExperimentScriptProgress left, ExperimentScriptProgress right)
    {

        return !Equals(left, right);

    }

}
