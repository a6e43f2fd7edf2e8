namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface;

/// <summary>
/// A controller's software version as the controller reports it in its status (an object with
/// Major, Minor, Build and Revision). Parts compare numerically, so 1.10 is newer than 1.9.
/// </summary>
public sealed record Version : IComparable<Version>
{
    public int Major { get; init; }

    public int Minor { get; init; }

    public int Build { get; init; }

    public int Revision { get; init; }

    public int CompareTo(Version? other)
    {
        if (other is null) return 1;
        var result = Major.CompareTo(other.Major);
        if (result != 0) return result;
        result = Minor.CompareTo(other.Minor);
        if (result != 0) return result;
        result = Build.CompareTo(other.Build);
        return result != 0 ? result : Revision.CompareTo(other.Revision);
    }

    public static bool operator <(Version? left, Version? right) => Compare(left, right) < 0;

    public static bool operator >(Version? left, Version? right) => Compare(left, right) > 0;

    public static bool operator <=(Version? left, Version? right) => Compare(left, right) <= 0;

    public static bool operator >=(Version? left, Version? right) => Compare(left, right) >= 0;

    private static int Compare(Version? left, Version? right) =>
        left is null ? (right is null ? 0 : -1) : left.CompareTo(right);

    /// <summary>
    /// Reads "1.2", "1.2.3" or "1.2.3.4"; missing parts are 0. Null when the text is no version.
    /// </summary>
    public static Version? TryParse(string? text)
    {
        if (!System.Version.TryParse(text, out var version)) return null;
        return new Version
        {
            Major = version.Major,
            Minor = version.Minor,
            Build = Math.Max(version.Build, 0),
            Revision = Math.Max(version.Revision, 0)
        };
    }

    public System.Version ToSystemVersion() => new(Major, Minor, Build, Revision);

    public override string ToString() => $"{Major}.{Minor}.{Build}.{Revision}";
}
