/*
 * Checks ExperimentFinishChangeNumberOfCells commands with only the shared CellGroupId rule set.
 * No other property of the command gets a rule in this class.
 */
using FluentValidation;
using JetBrains.Annotations;

using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.SyncExperimentTestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.SyncExperimentTestCell;

[UsedImplicitly(ImplicitUseTargetFlags.WithInheritors)]
public class ExperimentFinishChangeNumberOfCellsValidator : Contract.Infrastructure.Commands.CommandValidator<ExperimentFinishChangeNumberOfCells>
{
    public ExperimentFinishChangeNumberOfCellsValidator()
    {
        Include(new CellGroupId<ExperimentFinishChangeNumberOfCells>());
        
    }
}
