/*
 * Event data marking that creating a cell group has finished for the given experiment and group
 * ids.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;

public class TestCellCreateCellGroupFinished : EventBase
{
    public Guid ExperimentId { get; set; }
    public Guid CellGroupId  { get; set; }
}
