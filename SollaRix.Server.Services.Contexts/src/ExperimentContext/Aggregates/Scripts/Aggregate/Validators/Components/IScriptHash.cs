/*
 * Exposes an optional, init-only Hash string on commands implementing this interface.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators.Components;

public interface IScriptHash : ICommand
{
     string? Hash { get; init; }
}
