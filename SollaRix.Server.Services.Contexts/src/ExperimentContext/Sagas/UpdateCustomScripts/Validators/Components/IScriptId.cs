/*
 * Init-only script Guid component for update-custom-scripts saga commands.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UpdateCustomScripts.Validators.Components;

public interface IScriptId : ICommand
{
    Guid ScriptId { get; init; }
}
