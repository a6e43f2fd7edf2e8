/*
 * Record pairing a composer ID with a version number held as a 64-bit long.
 */
namespace SollaRix.Server.Contract.Notification.SignalR.Composer;

public record ComposerVersionNumberUpdatedMessage : IConcurrentSignalRMessage
{
    public Guid ComposerId { get; init; }
    public long VersionNumber { get; init; }
}
