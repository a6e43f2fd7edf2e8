namespace SollaRix.Server.Contract.Notification.SignalR.Composer;

/// <summary>
/// A custom script has been changed and stored under its new version number.
/// </summary>
public record ChangeCustomScriptFinishedMessage : IConcurrentSignalRMessage
{
    public Guid ScriptId { get; init; }
    public long VersionNumber { get; init; }
}
