namespace SollaRix.Server.Utils.Common.Extensions;

public static class GuidExtensions
{
    /// <summary>
    /// The id itself, or a new one when it is null or empty, e.g. for "create or update" requests.
    /// </summary>
    public static Guid OrNewIfIsNullOrEmpty(this Guid? id) => id is null || id == Guid.Empty ? Guid.NewGuid() : id.Value;

    /// <inheritdoc cref="OrNewIfIsNullOrEmpty(Guid?)"/>
    public static Guid OrNewIfIsNullOrEmpty(this Guid id) => id == Guid.Empty ? Guid.NewGuid() : id;
}
