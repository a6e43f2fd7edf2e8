/*
 * Event data for removing a test cell from a cell group, addressed through the experiment, cell
 * group and experiment cell id interfaces.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;

public class TestCellFromCellGroupRemoved : EventBase, IExperimentId, ICellGroupId, IExperimentCellId
{
    public Guid ExperimentId    { get; set; }
    public Guid CellGroupId     { get; set; }
    public Guid ExperimentCellId { get; set; }
}
