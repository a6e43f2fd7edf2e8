/*
 * Record locating a composer by experiment, cell group and ID, plus its old and new position.
 */
namespace SollaRix.Server.Contract.Notification.SignalR.Composer;

public record ExperimentComposerPositionChangedMessage : IConcurrentSignalRMessage
{
    public Guid ExperimentId { get; init; }
    public Guid CellGroupId { get; init; }
    public Guid ComposerId { get; init; }
    /// <summary>
    /// Both the previous and the new position are carried as plain ints with no range check.
    /// </summary>
    public int oldPos { get; init; }
    public int newPos { get; init; }
}
