/*
 * Checks ChangeProgressPossible commands with the same two shared components as the
 * composer-complete check, ComposerId then CellGroupId, and writes no rules of its own.
 */
using FluentValidation;
using JetBrains.Annotations;

using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Composer;

/// <summary>
/// WithInheritors extends the JetBrains implicit-use mark to subclasses, so code analysis does not
/// report this class or anything derived from it as unused.
/// </summary>
[UsedImplicitly(ImplicitUseTargetFlags.WithInheritors)]
public class ChangeProgressPossibleValidator : Contract.Infrastructure.Commands.CommandValidator<ChangeProgressPossible>
{
    public ChangeProgressPossibleValidator()
    {
        Include(new ComposerId<ChangeProgressPossible>());
        Include(new CellGroupId<ChangeProgressPossible>());
        
    }
}
