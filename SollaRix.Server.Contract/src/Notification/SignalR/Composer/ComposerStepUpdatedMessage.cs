/*
 * Immutable record naming a script composer and one of its steps; equal IDs make two instances
 * compare equal.
 */
namespace SollaRix.Server.Contract.Notification.SignalR.Composer;

public record ComposerStepUpdatedMessage : IConcurrentSignalRMessage
{
    public Guid ScriptComposerId { get; init; }
    public Guid ComposerStepId { get; init; }
}
