/*
 * Event data for adding a reusable test cell to a cell group. It implements IExperimentId,
 * ICellGroupId, IExperimentCellId and ICellTag, so handlers typed on any of those can read its ids
 * and tag without knowing this event type.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;

public class ReusableTestCellToCellGroupAdded : EventBase, IExperimentId ,ICellGroupId, IExperimentCellId, ICellTag 
{
    public Guid   ExperimentId      { get; set; }
    public Guid   CellGroupId       { get; set; }
    public Guid   ExperimentCellId  { get; set; }
    public string CellTag           { get; set; }
    public string ExperimentName    { get; set; }
    public string CellGroupName     { get; set; }
}
