/*
 * Event data marking the end of a cell count change for one experiment and cell group.
 * CopyExperimentFinish is a flag carried alongside those ids.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;

public class TestCellChangeNumberOfCellsFinished : EventBase
{
    public Guid ExperimentId { get; set; }
    public Guid CellGroupId  { get; set; }
    public bool CopyExperimentFinish { get; set; }
}
