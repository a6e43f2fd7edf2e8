/*
 * Exposes an init-only ComposerId Guid, which stays fixed after the command is initialized.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate.Validators.Components;

public interface IComposerId : ICommand
{
    Guid ComposerId { get; init; }
}
