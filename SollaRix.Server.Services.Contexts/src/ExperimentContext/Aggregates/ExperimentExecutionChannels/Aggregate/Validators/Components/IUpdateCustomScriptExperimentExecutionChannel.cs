/*
 * Carries an optional ushort array script body and an optional hash string, both init-only, on
 * commands implementing it.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components;

public interface IUpdateCustomScriptExperimentExecutionChannel : ICommand
{
    ushort[]? CustomScriptBody { get; init; }
    string? CustomScriptHash { get; init; }
}
