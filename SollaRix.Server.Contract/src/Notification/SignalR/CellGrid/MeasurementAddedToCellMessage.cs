
/*
 * Record identifying a measurement added to a cell grid, with the graph, field list, series,
 * composer and script ids involved; SeriesName stays null unless set.
 */
namespace SollaRix.Server.Contract.Notification.SignalR.CellGrid;

public record MeasurementAddedToCellMessage : IConcurrentSignalRMessage
{
    public Guid GraphId { get; init; }
    public Guid FieldListId { get; init; }
    public Guid SeriesId { get; init; } 
    public string SeriesName { get; init; } = null!;
    public Guid MeasurementId { get; init; }
    public Guid CellGridId { get; init; }
    public Guid ComposerId { get; init; }
    public Guid ScriptId { get; init; }
}
