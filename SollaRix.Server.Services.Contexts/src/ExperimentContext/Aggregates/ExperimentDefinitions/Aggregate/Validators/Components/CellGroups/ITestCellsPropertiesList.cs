/*
 * Defines a per-test-cell property record and a command that carries a list of such records.
 */
using SollaRix.Server.Contract.Connections.Query.TestCellInterface.Capabilities;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;

public interface ITestCellPropertyEntity
{
    Guid TestCellId { get; set; }
    string TestCellTag { get; set; }
    decimal Electrode1Weight { get; set; }
    decimal Electrode2Weight { get; set; }
    AcceptableTestCellTransitionsEnum AcceptableTestCellTransitionsEnum { get; set; }
    TestCellStateEnum TestCellStateEnum { get; set; }
    bool HasPatButton { get; set; }
    /// <summary>
    /// Init-only, unlike the other members, so the capability list is set only at construction.
    /// </summary>
    IList<ITestCellCapability> Capabilities { get; init; }
}

public interface ITestCellsPropertiesList : ICommand
{
    /// <summary>
    /// Get-only here, so callers cannot replace the list through this interface.
    /// </summary>
    IList<ITestCellPropertyEntity> TestCellsPropertiesList { get;}
}
