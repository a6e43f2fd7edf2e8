/*
 * Checks ChangeComposerComplete commands by merging two shared rule sets, ComposerId and
 * CellGroupId, each closed over this command type. The class keeps no state of its own, and every
 * rule it applies comes from those components.
 */
using FluentValidation;
using JetBrains.Annotations;

using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Composer;

[UsedImplicitly(ImplicitUseTargetFlags.WithInheritors)]
public class ChangeComposerCompleteValidator : Contract.Infrastructure.Commands.CommandValidator<ChangeComposerComplete>
{
    public ChangeComposerCompleteValidator()
    {
        // Include copies the component's rules into this validator, and they run in the order they
        // are added: composer rules before cell group rules.
        Include(new ComposerId<ChangeComposerComplete>());
        Include(new CellGroupId<ChangeComposerComplete>());
        
    }
}
