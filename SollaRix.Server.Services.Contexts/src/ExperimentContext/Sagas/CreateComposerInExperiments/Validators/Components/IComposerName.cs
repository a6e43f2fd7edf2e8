/*
 * Init-only composer name component for create-composer-in-experiments saga commands.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.CreateComposerInExperiments.Validators.Components;

public interface IComposerName : ICommand
{
    string Name { get; init; }
}
