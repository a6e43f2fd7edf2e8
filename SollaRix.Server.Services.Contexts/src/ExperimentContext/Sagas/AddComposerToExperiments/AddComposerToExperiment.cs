/*
 * A command whose only payload is a list of AddComposerToExperimentEntity items, exposed through
 * IComposerList; the list starts empty, so an unset list is never null.
 */
using System.Collections.Generic;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.AddComposerToExperiments.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.AddComposerToExperiments;

public class AddComposerToExperiment : CommandBase, IComposerList
{
    public IList<AddComposerToExperimentEntity> ComposerList { get; init; } = new List<AddComposerToExperimentEntity>();
}
