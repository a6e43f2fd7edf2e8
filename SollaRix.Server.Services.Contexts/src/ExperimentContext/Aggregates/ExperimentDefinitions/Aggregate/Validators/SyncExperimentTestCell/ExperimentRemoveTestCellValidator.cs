/*
 * Checks ExperimentRemoveTestCell commands with only the shared TestCellId rule set, matching the
 * delete-test-cell validator. No cell group or channel rules apply.
 */
using FluentValidation;
using JetBrains.Annotations;

using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.SyncExperimentTestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.SyncExperimentTestCell;

[UsedImplicitly(ImplicitUseTargetFlags.WithInheritors)]
public class ExperimentRemoveTestCellValidator : Contract.Infrastructure.Commands.CommandValidator<ExperimentRemoveTestCell>
{
    public ExperimentRemoveTestCellValidator()
    {
        Include(new TestCellId<ExperimentRemoveTestCell>());
        
    }
}
