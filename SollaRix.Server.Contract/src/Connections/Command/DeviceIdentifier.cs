/*
 * Identifies a device by a Guid and a serial number, with value equality in which the serial is
 * compared case-insensitively under the invariant culture. GetHashCode uses the matching comparer,
 * so equal instances hash alike. The == and != operators go through static object.Equals, which
 * settles null cases and then calls the virtual override.
 */
namespace SollaRix.Server.Contract.Connections.Command
{
    using System;

    public class DeviceIdentifier : IEquatable<DeviceIdentifier>
    {
        public DeviceIdentifier(Guid deviceId, string serialNumber)
        {
            this.DeviceId = deviceId;
            // Rejecting a null serial here means Equals and GetHashCode never meet a null
            // SerialNumber.
            this.SerialNumber = serialNumber ?? throw new ArgumentNullException(nameof(serialNumber));
        }

        public Guid DeviceId { get; }

        public string SerialNumber { get; }


        public bool Equals(DeviceIdentifier other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return this.DeviceId.Equals(other.DeviceId) && string.Equals(this.SerialNumber, other.SerialNumber, StringComparison.InvariantCultureIgnoreCase);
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

            // Requiring the exact same runtime type means a subclass instance never equals a base
            // instance, which keeps equality symmetric.
            return obj.GetType() == this.GetType() && Equals((DeviceIdentifier)obj);
        }

        public override int GetHashCode()
        {
            // Multiplying by 397 spreads the Guid hash before the XOR. The comparer must match the
            // one in Equals, or "ab" and "AB" would be equal yet hash differently.
            return (this.DeviceId.GetHashCode() * 397) ^ StringComparer.InvariantCultureIgnoreCase.GetHashCode(this.SerialNumber);
        }

        public static bool operator ==(DeviceIdentifier left, DeviceIdentifier right)
        {
            // Static object.Equals gives true for two nulls and false for one null, and otherwise
            // calls the override.
            return Equals(left, right);
        }

        public static bool operator !=(DeviceIdentifier left, DeviceIdentifier right)
        {
            return !Equals(left, right);
        }
    }
}
