
/*
 * Init-only record telling which list position a graph now holds within an experiment's cell
 * group, tagged with a version number.
 */
namespace SollaRix.Server.Contract.Notification.SignalR.CellGrid;

public record GraphPositionInListChangedMessage : IConcurrentSignalRMessage
{
    public Guid ExperimentId { get; init; }
    public Guid CellGroupId { get; init; }
    public Guid GraphId { get; init; }
    public long VersionNumber { get; init; }
    public int PositionInList { get; init; }
}
