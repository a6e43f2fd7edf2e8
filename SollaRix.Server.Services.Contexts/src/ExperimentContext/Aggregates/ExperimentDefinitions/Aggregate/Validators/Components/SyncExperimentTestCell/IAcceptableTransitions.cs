/*
 * Exposes a non-nullable AcceptableTestCellTransitionsEnum on commands, so an unset value reads as
 * the enum's default rather than null.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Notification.SignalR;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.SyncExperimentTestCell;

public interface IAcceptableTransitions : ICommand
{
    AcceptableTestCellTransitionsEnum AcceptableTestCellTransitionsEnum { get; set; }
}
