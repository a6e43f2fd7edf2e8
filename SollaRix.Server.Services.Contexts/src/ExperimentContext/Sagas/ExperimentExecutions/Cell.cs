/*
 * Mutable state for one experiment cell during execution: its experiment, device and channel names
 * and ids, electrode weights, execution state, completion flag, owning cell group and the scripts
 * it runs.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentExecutions;

public class Cell
{
    public Guid ExperimentId { get; set; }
    public string ExperimentName { get; set; }
    public Guid ExperimentCellId { get; set; }
    public Guid DeviceId { get; set; }
    public Guid ChannelId { get; set; }
    public string ChannelName { get; set; }
    public string DeviceName { get; set; }
    public string CellTag { get; set; }
    public decimal Electrode1Weight { get; set; }
    public decimal Electrode2Weight { get; set; }
    public CellExecutionStateEnum State { get; set; }
    /// <summary>
    /// Starts as an empty list, so scripts can be appended without a null check.
    /// </summary>
    public IList<Script> Scripts { get; set; } = new List<Script>();
    public Guid CellGroupId { get; set; }
    public string CellGroupName { get; set; }
    public bool IsComplete { get; set; }
}
