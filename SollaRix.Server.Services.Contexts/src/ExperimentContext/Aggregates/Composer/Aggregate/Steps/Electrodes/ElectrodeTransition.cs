/*
 * Value pairing an electrode type with a mode, compared and hashed by those two fields only.
 * Unlike the state type, both properties are settable, and CompareTo likewise always throws.
 */
using System;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Electrodes {
	public class ElectrodeTransition : IComparable, IEquatable<ElectrodeTransition> {
		public ElectrodeTransition(ElectrodeTypeEnum electrodeType, ElectrodeModeEnum electrodeMode) {
			ElectrodeMode = electrodeMode;
			ElectrodeType = electrodeType;
		}

		public ElectrodeModeEnum ElectrodeMode { get; set; }
		public ElectrodeTypeEnum ElectrodeType { get; set; }

		public int CompareTo(object obj)
		{
			throw new InvalidOperationException("state machine should not use CompareTo");
		}

		public bool Equals(ElectrodeTransition other) {
			if (other is null) {
				return false;
			}

			if (ReferenceEquals(this, other)) {
				return true;
			}

			return ElectrodeMode == other.ElectrodeMode && ElectrodeType == other.ElectrodeType;
		}

		public override string ToString() {
			return $"Transition => Electrode:{ElectrodeType}, State:{ElectrodeMode}";
		}

		public override bool Equals(object obj) {
			if (obj is null) {
				return false;
			}

			if (ReferenceEquals(this, obj)) {
				return true;
			}

			return obj.GetType() == GetType() && Equals((ElectrodeTransition) obj);
		}

		public override int GetHashCode() {
			unchecked {
				// Example with mode 2 and type 1: 2*397=794, 794^1=795; only the mode is
				// multiplied, so swapping the values gives a different hash (1*397^2=399).
				return ((int) ElectrodeMode * 397) ^ (int) ElectrodeType;
			}
		}

		public static bool operator ==(ElectrodeTransition left, ElectrodeTransition right) {
			// object.Equals treats two nulls as equal and a single null as unequal before reaching
			// the virtual Equals override.
			return object.Equals(left, right);
		}

		public static bool operator !=(ElectrodeTransition left, ElectrodeTransition right) {
			return !Equals(left, right);
		}
	}
}
