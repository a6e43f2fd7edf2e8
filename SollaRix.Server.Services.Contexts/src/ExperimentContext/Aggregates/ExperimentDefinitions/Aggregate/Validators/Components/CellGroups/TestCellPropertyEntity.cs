using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Connections.Query.TestCellInterface.Capabilities;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;

/// <summary>
/// Carries one test cell's current properties. Capabilities starts as an empty list and is
/// init-only, so the list reference cannot be swapped after construction.
/// </summary>
public class TestCellPropertyEntity : ITestCellPropertyEntity
{
    /// <summary>
    /// Id of test cell
    /// </summary>
    public Guid TestCellId { get; set; }

    /// <summary>
    /// Tag string of test cell
    /// </summary>
    public string TestCellTag { get; set; }

    /// <summary>
    /// Weight of electrode 1
    /// </summary>
    public decimal Electrode1Weight { get; set; }

    /// <summary>
    /// Weight of electrode 2
    /// </summary>
    public decimal Electrode2Weight { get; set; }

    /// <summary>
    /// Acceptable transition from current state
    /// </summary>
    public AcceptableTestCellTransitionsEnum AcceptableTestCellTransitionsEnum { get; set; }

    /// <summary>
    /// TestCell state
    /// </summary>
    public TestCellStateEnum TestCellStateEnum { get; set; }

    /// <summary>
    /// Indicator whether pat button exists
    /// </summary>
    public bool HasPatButton { get; set; }

    /// <summary>
    /// Capabilities
    /// </summary>
    public IList<ITestCellCapability> Capabilities { get; init; } = new List<ITestCellCapability>();
}
