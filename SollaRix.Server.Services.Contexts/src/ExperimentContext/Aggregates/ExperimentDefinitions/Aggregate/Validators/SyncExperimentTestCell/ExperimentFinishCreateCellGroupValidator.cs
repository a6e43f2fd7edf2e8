/*
 * Checks ExperimentFinishCreateCellGroup commands with only the shared CellGroupId rule set, the
 * same single component the finish-change-number-of-cells validator uses. Nothing else is checked
 * here.
 */
using FluentValidation;
using JetBrains.Annotations;

using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.SyncExperimentTestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.SyncExperimentTestCell;

[UsedImplicitly(ImplicitUseTargetFlags.WithInheritors)]
public class ExperimentFinishCreateCellGroupValidator : Contract.Infrastructure.Commands.CommandValidator<ExperimentFinishCreateCellGroup>
{
    public ExperimentFinishCreateCellGroupValidator()
    {
        Include(new CellGroupId<ExperimentFinishCreateCellGroup>());
        
    }
}
