
/*
 * Record naming a log measurement, the cell grid it joined, and a composer id.
 */
namespace SollaRix.Server.Contract.Notification.SignalR.CellGrid;

public record LogMeasurementAddedToCellMessage : IConcurrentSignalRMessage
{
    public Guid LogMeasurementId { get; init; }
    public Guid CellGridId { get; init; }
    public Guid ComposerId { get; init; }
}
