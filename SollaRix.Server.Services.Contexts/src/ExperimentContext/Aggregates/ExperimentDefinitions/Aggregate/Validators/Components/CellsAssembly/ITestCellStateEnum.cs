/*
 * Exposes a nullable TestCellStateEnum on commands, letting a command omit the state, unlike
 * ITestCellState whose value is non-nullable.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;

public interface ITestCellStateEnum : ICommand
{
    TestCellStateEnum? TestCellStateEnum { get; set; }
}
