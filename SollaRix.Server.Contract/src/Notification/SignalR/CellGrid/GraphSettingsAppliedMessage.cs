
/*
 * Record pairing a graph id with a version number once settings apply.
 */
namespace SollaRix.Server.Contract.Notification.SignalR.CellGrid;

public record GraphSettingsAppliedMessage : IConcurrentSignalRMessage
{
    public Guid GraphId { get; init; }
    public long VersionNumber { get; init; }
}
