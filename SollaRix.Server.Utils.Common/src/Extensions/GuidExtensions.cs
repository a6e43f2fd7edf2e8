namespace SollaRix.Server.Utils.Common.Extensions;

public static class GuidExtensions
{
    /// <summary>
    /// The id itself, or a new one when it is null or empty, e.g. for "create or update" requests.
    /// </summary>
    public static Guid OrNewIfIsNullOrEmpty(this Guid? id) => id is null || id == Guid.Empty ? Guid.NewGuid() : id.Value;

    /// <inheritdoc cref="OrNewIfIsNullOrEmpty(Guid?)"/>
    public static Guid OrNewIfIsNullOrEmpty(this Guid id) => id == Guid.Empty ? Guid.NewGuid() : id;

    /// <summary>
    /// The id itself, or the alternative when it is null or empty.
    /// </summary>
    public static Guid OrIfIsNullOrEmpty(this Guid? id, Guid alternative) => id is null || id == Guid.Empty ? alternative : id.Value;

    /// <summary>
    /// The id itself; throws with the given message when it is empty.
    /// </summary>
    public static Guid ThrowIfDefault(this Guid id, string message) => id == Guid.Empty ? throw new ArgumentException(message, nameof(id)) : id;
}
