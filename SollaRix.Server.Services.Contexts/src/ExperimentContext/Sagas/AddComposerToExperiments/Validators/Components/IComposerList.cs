/*
 * Exposes an init-only list of AddComposerToExperimentEntity items; this interface does not extend
 * ICommand.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.AddComposerToExperiments.Validators.Components;

public interface IComposerList
{
    IList<AddComposerToExperimentEntity> ComposerList { get; init; }
}
