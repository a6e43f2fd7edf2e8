/*
 * Carries an immutable snapshot of the connection-matrix state for live-data publishing: step mode
 * and type, three electrode modes, and step and cycle numbers. Equality and hashing cover all
 * seven fields. HasChanged reports true when there is no previous snapshot or any field differs.
 * The parameterless constructor leaves every property at its default.
 */
using System;

namespace SollaRix.Server.Contract.Infrastructure.Streams.LiveData.Data
{
    using SollaRix.Server.Contract.Notification.SignalR;

    public class ConnectionMatrixLiveData : IEquatable<ConnectionMatrixLiveData>, ILiveDataPublishable
    {
        public ConnectionMatrixLiveData()
        {
        }

        public ConnectionMatrixLiveData(ComposerStepModeEnum composerStepMode, ComposerStepTypeEnum composerStepType, ElectrodeModeEnum electrode1, ElectrodeModeEnum electrode2, ElectrodeModeEnum electrodeR, int stepNumber, int cycleNumber)
        {
            ComposerStepMode = composerStepMode;
            ComposerStepType = composerStepType;
            Electrode1 = electrode1;
            Electrode2 = electrode2;
            ElectrodeR = electrodeR;
            StepNumber = stepNumber;
            CycleNumber = cycleNumber;
        }

        public ComposerStepModeEnum ComposerStepMode { get; }

        public ComposerStepTypeEnum ComposerStepType { get; }

        public int StepNumber { get; }

        public int CycleNumber { get; }

        public ElectrodeModeEnum Electrode1 { get; }

        public ElectrodeModeEnum Electrode2 { get; }

        public ElectrodeModeEnum ElectrodeR { get; }

        public bool Equals(ConnectionMatrixLiveData other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Compares the same seven fields that GetHashCode mixes, so equal snapshots always
            // hash alike.
            return ComposerStepMode == other.ComposerStepMode && ComposerStepType == other.ComposerStepType && Electrode1 == other.Electrode1 && Electrode2 == other.Electrode2 && ElectrodeR == other.ElectrodeR && StepNumber == other.StepNumber && CycleNumber == other.CycleNumber;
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

            // The exact type check means an instance of a derived type never equals a base
            // instance, even when every field matches.
            return obj.GetType() == GetType() && Equals((ConnectionMatrixLiveData)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Each step multiplies by 397 and XORs in the next field, and overflow wraps
                // inside unchecked. With all enums 0, step 1 and cycle 2, the hash stays 0 through
                // the enums, becomes 1, then 397 ^ 2 = 399.
                int hashCode = (int)ComposerStepMode;
                hashCode = (hashCode * 397) ^ (int)ComposerStepType;

                hashCode = (hashCode * 397) ^ (int)Electrode1;
                hashCode = (hashCode * 397) ^ (int)Electrode2;
                hashCode = (hashCode * 397) ^ (int)ElectrodeR;

                hashCode = (hashCode * 397) ^ StepNumber;
                hashCode = (hashCode * 397) ^ CycleNumber;

                return hashCode;
            }
        }

        public static bool operator ==(ConnectionMatrixLiveData left, ConnectionMatrixLiveData right)
        {
            // The static object.Equals treats two nulls as equal and one null as unequal.
            // Otherwise it calls the virtual Equals(object), so neither operator recurses.
            return Equals(left, right);
        }

        public static bool operator !=(ConnectionMatrixLiveData left, ConnectionMatrixLiveData right)
        {
            return !Equals(left, right);
        }

        public bool HasChanged(ConnectionMatrixLiveData lastData)
        {
            if (lastData == null)
            {
                return true;
            }

            // Two separate instances with identical fields count as unchanged, so this returns
            // false.
            return lastData != this;
        }
    }
}
