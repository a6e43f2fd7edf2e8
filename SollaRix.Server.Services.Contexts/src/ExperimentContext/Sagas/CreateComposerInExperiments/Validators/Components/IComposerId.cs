/*
 * Init-only composer Guid component for commands in the create-composer-in-experiments saga's
 * validators.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.CreateComposerInExperiments.Validators.Components;

public interface IComposerId : ICommand
{
   Guid ComposerId { get; init; }
}
