/*
 * Event data for a new cell tag on a test cell, tagged with its experiment and cell build ids.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCell;


public class TestCellTagChanged : EventBase
{
    public string CellTag { get; set; }
    public Guid   ExperimentId { get; set; }
    public Guid   CellBuildId   { get; set; }
    
}
