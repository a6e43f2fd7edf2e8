/*
 * Event data for listing a test cell as available in a cell group, carrying the cell tag, the
 * group and experiment ids and names, and a hash string.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;

public class TestCellAsAvailableAdded : EventBase
{
    public string CellTag        { get; set; }
    public Guid   CellGroupId    { get; set; }
    public string CellGroupName  { get; set; }
    public string ExperimentName { get; set; }
    public Guid   ExperimentId   { get; set; }
    public string Hash           { get; set; }
}
