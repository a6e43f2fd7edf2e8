/*
 * Immutable record naming a script composer and one of its steps by their IDs.
 */
namespace SollaRix.Server.Contract.Notification.SignalR.Composer;

public record ComposerStepInitializedMessage : IConcurrentSignalRMessage
{
    public Guid ScriptComposerId { get; init; }
    public Guid ComposerStepId { get; init; }
}
