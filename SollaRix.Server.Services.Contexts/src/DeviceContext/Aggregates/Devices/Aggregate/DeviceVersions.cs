/*
 * Holds a device's OS version, controller version, IP address and hostname, and compares instances
 * by these values rather than by reference. The three strings compare case-insensitively under the
 * invariant culture, and the version compares through Version.Equals. The hash uses the same
 * case-insensitive string hashing, so instances that are equal get equal hashes.
 */
namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;

public class DeviceVersions : IEquatable<DeviceVersions>
{
    /// <inheritdoc />
    public bool Equals(DeviceVersions other)
    {
        if (ReferenceEquals(null, other))
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // Because the strings compare case-insensitively, "Host-A" and "host-a" count as the same
        // hostname.
        return string.Equals(OsVersion, other.OsVersion, StringComparison.InvariantCultureIgnoreCase) && ControllerCurrentVersion.Equals(other.ControllerCurrentVersion) && string.Equals(IpAddress, other.IpAddress, StringComparison.InvariantCultureIgnoreCase) && string.Equals(Hostname, other.Hostname, StringComparison.InvariantCultureIgnoreCase);
    }

    /// <inheritdoc />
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

        // The exact type check means a subclass instance never equals a base instance, even when
        // all four values match.
        return obj.GetType() == GetType() && Equals((DeviceVersions)obj);
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
        // Each part is hashed, or taken as zero when null. The running value is then multiplied by
        // 397 and XORed with the next part, so the field order affects the result.
        return ((((OsVersion != null! ? StringComparer.InvariantCultureIgnoreCase.GetHashCode(OsVersion) : 0) *397)
                ^(ControllerCurrentVersion != null! ? StringComparer.InvariantCultureIgnoreCase.GetHashCode(ControllerCurrentVersion) : 0)) *397
               ^(IpAddress != null! ? StringComparer.InvariantCultureIgnoreCase.GetHashCode(IpAddress) : 0)) *397
               ^(Hostname != null! ? StringComparer.InvariantCultureIgnoreCase.GetHashCode(Hostname) : 0);
    }

    public static bool operator ==(DeviceVersions left, DeviceVersions right)
    {
        // The static object.Equals handles null on either side before it calls the override.
        return Equals(left, right);
    }

    public static bool operator !=(DeviceVersions left, DeviceVersions right)
    {
        return !Equals(left, right);
    }

    /// <summary>
    /// All four properties are settable, so the result of equality and of the hash changes whenever
    /// one of them is reassigned.
    /// </summary>
    public string OsVersion { get; set; } = default!;

    public Version ControllerCurrentVersion { get; set; } = default!;

    public string IpAddress { get; set; } = default!;

    public string Hostname { get; set; } = default!;
}
