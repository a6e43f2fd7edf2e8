/*
 * Exposes an optional, init-only script Body as an array of ushort values.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators.Components;

public interface IScriptBody : ICommand
{
    ushort[]? Body { get; init; }
}
