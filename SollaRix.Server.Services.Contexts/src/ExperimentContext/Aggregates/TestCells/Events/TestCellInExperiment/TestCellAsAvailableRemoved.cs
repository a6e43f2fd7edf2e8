/*
 * Event data for withdrawing a test cell's availability from one cell group of an experiment.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;

public class TestCellAsAvailableRemoved : EventBase
{
    public Guid CellGroupId  { get; set; }
    public Guid ExperimentId { get; set; }
}
