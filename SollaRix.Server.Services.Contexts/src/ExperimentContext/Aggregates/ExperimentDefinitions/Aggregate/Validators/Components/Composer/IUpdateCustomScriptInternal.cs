/*
 * Carries a custom script as an optional ushort array body plus an optional hash string, both
 * fixed once the command is initialized.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composer;

public interface IUpdateCustomScriptInternal: ICommand
{
    ushort[]? CustomScriptBody { get; init; }
    string? CustomScriptHash { get; init; }
}
