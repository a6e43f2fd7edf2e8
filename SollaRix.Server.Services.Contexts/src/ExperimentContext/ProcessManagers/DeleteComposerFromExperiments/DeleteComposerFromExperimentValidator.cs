/*
 * Validates DeleteComposerFromExperiment by including the shared CellGroupId and ComposerId rule
 * sets, each made to apply to this command type through its generic parameter.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.DeleteComposerFromExperiments;

/// <summary>
/// Requires both a cell group id and a composer id through the shared rule sets.
/// </summary>
public class DeleteComposerFromExperimentValidator: CommandValidator<DeleteComposerFromExperiment>
{
    public DeleteComposerFromExperimentValidator()
    {

        // Include merges the rule set's rules into this validator. A failure from either included
        // set is therefore reported in the same validation result.
        Include(new CellGroupId<DeleteComposerFromExperiment>());
        Include(new ComposerId<DeleteComposerFromExperiment>());

    }
}
