/*
 * Record locating a removed composer by experiment, cell group and composer ID.
 */
namespace SollaRix.Server.Contract.Notification.SignalR.Composer;

public record ExperimentComposerRemovedMessage : IConcurrentSignalRMessage
{
    public Guid ExperimentId { get; init; }
    public Guid CellGroupId { get; init; }
    public Guid ComposerId { get; init; }
}
