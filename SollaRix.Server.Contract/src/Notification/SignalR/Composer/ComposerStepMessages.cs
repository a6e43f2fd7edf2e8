namespace SollaRix.Server.Contract.Notification.SignalR.Composer;

// The notices ScriptComposerReadModelBuilder sends after it stored a composer change.

/// <summary>
/// WillBeRecreated tells a plain delete from one that another create follows.
/// </summary>
public record ComposerStepDeletedMessage : IConcurrentSignalRMessage
{
    public Guid ScriptComposerId { get; init; }
    public Guid ComposerStepId { get; init; }
    public bool WillBeRecreated { get; init; }
}

public record ComposerStepCreatedMessage : IConcurrentSignalRMessage
{
    public Guid ScriptComposerId { get; init; }
    public Guid ComposerStepId { get; init; }
}

public record ComposerStepCompleteChangedMessage : IConcurrentSignalRMessage
{
    public Guid ScriptComposerId { get; init; }
    public Guid ComposerStepId { get; init; }
    public bool IsStepCompleted { get; init; }
}

public record ComposerStepChangedPositionMessage : IConcurrentSignalRMessage
{
    public Guid ScriptComposerId { get; init; }
    public Guid ComposerStepId { get; init; }
    public int OldPosition { get; init; }
    public int NewPosition { get; init; }
}

/// <summary>
/// IsCompleted carries the composer's startable flag.
/// </summary>
public record ComposerStartableChangedMessage : IConcurrentSignalRMessage
{
    public Guid ComposerId { get; init; }
    public bool IsCompleted { get; init; }
}

public record AddComposerToExperimentFinishedMessage : IConcurrentSignalRMessage
{
    public Guid ExperimentId { get; init; }
    public Guid CellGroupId { get; init; }
    public Guid ComposerId { get; init; }
}
