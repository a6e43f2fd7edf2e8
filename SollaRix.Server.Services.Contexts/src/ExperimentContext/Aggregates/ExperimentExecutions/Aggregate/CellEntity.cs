/*
 * Holds one cell's execution record: its owning aggregate and group, device, channel, tag, simple
 * state and decimal progress value.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate;

public class CellEntity
{
    /// <summary>
    /// Sets only the three ids; the other properties keep their defaults (empty Guid, null tag,
    /// zero percentage) until assigned.
    /// </summary>
    public CellEntity(
        Guid aggregateId,
        Guid cellGroupId,
        Guid experimentCellId)
    {
        AggregateId = aggregateId;
        ExperimentCellId = experimentCellId;
        CellGroupId = cellGroupId;
    }

    public Guid AggregateId { get; set; }

    public Guid CellGroupId { get; set; }

    public Guid ExperimentCellId { get; set; }

    public Guid DeviceId { get; set; }

    public Guid ChannelId { get; set; }

    public string CellTag { get; set; }

    public ExperimentExecutionSimpleState State { get; set; }

    public decimal Percentage { get; set; }
}
