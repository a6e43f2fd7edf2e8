/*
 * Carries a custom script body as an array of unsigned 16-bit words, with its hash string, both
 * init-only.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ChangeCustomScripts.Validators.Components;

public interface IChangeCustomScript : ICommand
{
    ushort[] CustomScriptBody { get; init; }
    string CustomScriptHash { get; init; }
}
