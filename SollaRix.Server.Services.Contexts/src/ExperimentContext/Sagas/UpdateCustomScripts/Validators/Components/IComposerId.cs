/*
 * Init-only composer Guid component for update-custom-scripts saga commands.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UpdateCustomScripts.Validators.Components;

public interface IComposerId : ICommand
{
    Guid ComposerId { get; init; }
}
