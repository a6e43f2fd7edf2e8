/*
 * Carries an optional ushort array script body and an optional hash string, both init-only, on
 * commands implementing it.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate.Validators.Components;

public interface IUpdateCustomScriptExperimentExecution :ICommand
{
    ushort[]? CustomScriptBody { get; init; }
    string? CustomScriptHash { get; init; }
}
