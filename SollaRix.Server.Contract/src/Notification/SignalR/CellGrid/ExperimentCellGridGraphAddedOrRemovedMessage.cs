
/*
 * Record reporting that a graph was added to or removed from an experiment's cell group; Added
 * tells which, and GraphAddedInfo stays null unless set.
 */
namespace SollaRix.Server.Contract.Notification.SignalR.CellGrid;

public record ExperimentCellGridGraphAddedOrRemovedMessage : IConcurrentSignalRMessage
{
    public Guid ExperimentId { get; init; }
    public Guid CellGroupId { get; init; }
    public Guid ComposerId { get; init; }
    public Guid GraphId { get; init; }
    public bool Added { get; init; }
    public GraphAddedInfo GraphAddedInfo { get; init; } = null!;
}
