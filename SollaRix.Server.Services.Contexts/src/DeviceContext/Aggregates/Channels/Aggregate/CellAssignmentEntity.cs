/*
 * A plain settable record tying an experiment, a cell group and an experiment cell together with
 * two flags; it holds no logic.
 */
namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate;

public class CellAssignmentEntity
{
    public Guid ExperimentId { get; set; }
    public Guid CellGroupId { get; set; }
    public Guid ExperimentCellId { get; set; }
    public bool AutoAssigned { get; set; }
    public bool IsAssignable { get; set; }
}
