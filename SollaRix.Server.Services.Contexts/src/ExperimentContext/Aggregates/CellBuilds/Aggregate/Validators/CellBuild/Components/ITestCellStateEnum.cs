/*
 * Exposes a nullable test cell state, using the enum aliased from the SignalR notification
 * contract, so absence reads as null.
 */
using TestCellStateEnum = SollaRix.Server.Contract.Notification.SignalR.TestCells.TestCellStateEnum;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild.Components;

public interface ITestCellStateEnum : ICommand
{
    TestCellStateEnum? TestCellStateEnum { get; set; }
}
