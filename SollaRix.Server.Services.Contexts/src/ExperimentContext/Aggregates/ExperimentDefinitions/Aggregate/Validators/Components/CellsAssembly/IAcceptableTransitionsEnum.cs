/*
 * Exposes a nullable AcceptableTestCellTransitions value on commands, so a command can carry none;
 * the SyncExperimentTestCell variant is non-nullable.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Notification.SignalR;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;

public interface IAcceptableTransitionsEnum : ICommand
{
    AcceptableTestCellTransitionsEnum? AcceptableTestCellTransitions { get; set; }
}
