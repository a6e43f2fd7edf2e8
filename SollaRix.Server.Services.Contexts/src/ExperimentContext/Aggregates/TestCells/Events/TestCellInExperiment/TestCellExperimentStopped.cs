/*
 * Event data for the end of an experiment run on a test cell. It is keyed by cell build, cell
 * group, experiment and experiment cell ids and holds the state value at the stop.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;

public class TestCellExperimentStopped : EventBase
{
    public Guid             CellBuildId      { get; set; }
    public Guid             CellGroupId      { get; set; }
    public Guid             ExperimentId     { get; set; }
    public Guid             ExperimentCellId { get; set; }
    public TestCellStateEnum TestCellStateEnum { get; set; }
}
