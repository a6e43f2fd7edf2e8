/*
 * Record locating a composer by experiment, cell group and composer ID, with value equality.
 */
namespace SollaRix.Server.Contract.Notification.SignalR.Composer;

public record ExperimentComposerAddedMessage : IConcurrentSignalRMessage
{
    public Guid ExperimentId { get; init; }
    public Guid CellGroupId { get; init; }
    public Guid ComposerId { get; init; }
}
