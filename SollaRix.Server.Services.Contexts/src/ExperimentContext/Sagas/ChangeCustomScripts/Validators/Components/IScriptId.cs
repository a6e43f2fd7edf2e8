/*
 * Exposes a script Guid with only a getter, declaring no setter or init accessor.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ChangeCustomScripts.Validators.Components;

public interface IScriptId : ICommand
{
    Guid ScriptId {  get; }
}
