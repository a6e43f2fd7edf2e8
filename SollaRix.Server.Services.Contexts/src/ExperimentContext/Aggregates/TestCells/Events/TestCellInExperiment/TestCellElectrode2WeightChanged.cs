/*
 * Event data for a new second-electrode weight as a decimal. It is addressed by experiment, cell
 * group and experiment cell ids through the three id interfaces.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;

public class TestCellElectrode2WeightChanged : EventBase, IExperimentId, ICellGroupId, IExperimentCellId
{
    public Guid    ExperimentId     { get; set; }
    public Guid    CellGroupId      { get; set; }
    public Guid    ExperimentCellId { get; set; }
    public decimal Weight           { get; set; }
}
