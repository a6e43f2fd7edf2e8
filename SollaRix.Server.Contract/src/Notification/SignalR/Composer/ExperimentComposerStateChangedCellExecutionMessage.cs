/*
 * Record locating a composer by experiment, cell group and ID, with a running flag and cell tags.
 */
namespace SollaRix.Server.Contract.Notification.SignalR.Composer;
public record ExperimentComposerStateChangedCellExecutionMessage : IConcurrentSignalRMessage
{
    public Guid ExperimentId { get; init; }
    public Guid CellGroupId { get; init; }
    public Guid ComposerId { get; init; }
    public bool IsRunning { get; init; }
    /// <summary>
    /// Declared nullable, so a receiver must accept a missing tag list as well as an empty one.
    /// </summary>
    public IList<string>? RunningCellTags { get; init; }
}
