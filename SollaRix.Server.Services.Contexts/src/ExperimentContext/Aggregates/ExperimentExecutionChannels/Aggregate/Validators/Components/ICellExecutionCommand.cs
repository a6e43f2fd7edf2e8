/*
 * Exposes a nullable cell execution command value on commands, so a command may carry no command
 * value at all.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components;

public interface ICellExecutionCommand : ICommand
{
    CellExecutionCommandEnum? Command { get; set; }
}
