/*
 * Immutable value holding one mode for each of three electrodes (1, 2 and R). Equality and hashing
 * depend only on those three modes, so separately built but equal states act as the same key in a
 * dictionary or set, while CompareTo always throws.
 */
using System;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Electrodes {
	public class ElectrodeState : IComparable, IEquatable<ElectrodeState> {
		public ElectrodeState(ElectrodeModeEnum electrode1, ElectrodeModeEnum electrode2, ElectrodeModeEnum electrodeR) {
			Electrode1 = electrode1;
			Electrode2 = electrode2;
			ElectrodeR = electrodeR;
		}

		public ElectrodeModeEnum Electrode1 { get; }
		public ElectrodeModeEnum Electrode2 { get; }
		public ElectrodeModeEnum ElectrodeR { get; }

		/// <summary>
		/// Throws for every argument, so any sort or comparer that falls back on IComparable fails
		/// at runtime.
		/// </summary>
		public int CompareTo(object obj)
		{
			throw new InvalidOperationException("state machine should not use CompareTo");
		}

		public bool Equals(ElectrodeState other) {
			if (other is null) {
				return false;
			}

			if (ReferenceEquals(this, other)) {
				return true;
			}

			return Electrode1 == other.Electrode1 && Electrode2 == other.Electrode2 && ElectrodeR == other.ElectrodeR;
		}

		public override string ToString() {
			return $"State => E1:{Electrode1} E2:{Electrode2} ER:{ElectrodeR}";
		}

		public override bool Equals(object obj) {
			if (obj is null) {
				return false;
			}

			if (ReferenceEquals(this, obj)) {
				return true;
			}

			// The exact-type check keeps a subclass instance from equalling a base instance that
			// has the same modes.
			return obj.GetType() == GetType() && Equals((ElectrodeState) obj);
		}

		public override int GetHashCode() {
			unchecked {
				// Example with modes casting to 1, 2 and 3: 1*397=397, 397^2=399, 399*397=158403,
				// 158403^3=158400; unchecked lets larger products wrap instead of throwing.
				var hashCode = (int) Electrode1;
				hashCode = hashCode * 397 ^ (int) Electrode2;
				hashCode = hashCode * 397 ^ (int) ElectrodeR;

				return hashCode;
			}
		}

		public static bool operator ==(ElectrodeState left, ElectrodeState right) {
			return object.Equals(left, right);
		}

		public static bool operator !=(ElectrodeState left, ElectrodeState right) {
			return !Equals(left, right);
		}
	}
}
