
/*
 * Init-only record reporting a cell group's new state within an experiment, tagged with a version
 * number.
 */
namespace SollaRix.Server.Contract.Notification.SignalR.CellGroup;

public record CellGroupStateChangedMessage : IConcurrentSignalRMessage
{
    public Guid ExperimentId { get; init; }
    public Guid CellGroupId { get; init; }
    public long VersionNumber { get; init; }
    public CellGroupStateEnum StateEnum { get; init; }
    /// <summary>
    /// The five completion flags are separate values; nothing in this record ties them to
    /// StateEnum.
    /// </summary>
    public bool IsDescriptionComplete { get; init; }
    public bool IsCompositionComplete { get; init; }
    public bool IsScriptComplete { get; init; }
    public bool IsAssemblyComplete { get; init; }
    public bool IsAssignmentComplete { get; init; }
}
