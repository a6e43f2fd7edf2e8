/*
 * Init-only custom script body of unsigned 16-bit words, plus its hash, for update-custom-scripts
 * commands.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UpdateCustomScripts.Validators.Components;

public interface IUpdateCustomScript : ICommand
{
   ushort[] CustomScriptBody { get; init; }
   string CustomScriptHash { get; init; }
}
