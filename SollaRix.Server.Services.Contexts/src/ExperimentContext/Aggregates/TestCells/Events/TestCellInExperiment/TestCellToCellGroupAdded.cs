/*
 * Event that records a test cell added to a cell group. It carries the same six values as
 * AddReusableTestCellToCellGroup.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;

public class TestCellToCellGroupAdded : EventBase, IExperimentId, ICellGroupId, IExperimentCellId, ICellTag
{
    /// <summary>
    /// Every property is settable here, whereas the matching command makes its experiment and group
    /// ids init-only.
    /// </summary>
    public Guid ExperimentId { get; set; }
    public Guid CellGroupId { get; set; }
    public Guid ExperimentCellId { get; set; }
    public string CellTag { get; set; }

    public string ExperimentName { get; set; }
    public string CellGroupName { get; set; }
}
