/*
 * Exposes a non-nullable TestCellStateEnum on commands; unlike ITestCellStateEnum, a command
 * cannot leave the state null.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.SyncExperimentTestCell;

public interface ITestCellState : ICommand
{
    TestCellStateEnum TestCellStateEnum { get; set; }
}
