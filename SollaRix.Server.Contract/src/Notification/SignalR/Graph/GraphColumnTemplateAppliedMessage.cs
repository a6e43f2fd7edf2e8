/*
 * Init-only notification record reporting a column template application and the version numbers
 * that result from it.
 */
namespace SollaRix.Server.Contract.Notification.SignalR.Graph;

public record GraphColumnTemplateAppliedMessage : IConcurrentSignalRMessage
{
    public bool HasErrors { get; init; }

    public Guid GraphColumnId { get; init; }

    public long ColumnVersionNumber { get; init; }

    /// <summary>
    /// Null unless set at initialization, and record equality compares this dictionary by reference
    /// rather than by its contents.
    /// </summary>
    public Dictionary<Guid, long> GraphVersionNumbers { get; init; } = null!;
}
