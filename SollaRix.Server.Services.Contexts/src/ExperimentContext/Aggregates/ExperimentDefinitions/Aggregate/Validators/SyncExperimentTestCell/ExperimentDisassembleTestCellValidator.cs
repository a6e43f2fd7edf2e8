/*
 * Checks ExperimentDisassembleTestCell commands by including the TestCellId and CellGroupId rule
 * sets for this command type, in that order.
 */
using FluentValidation;
using JetBrains.Annotations;

using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.SyncExperimentTestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.SyncExperimentTestCell;

[UsedImplicitly(ImplicitUseTargetFlags.WithInheritors)]
public class ExperimentDisassembleTestCellValidator : Contract.Infrastructure.Commands.CommandValidator<ExperimentDisassembleTestCell>
{
    public ExperimentDisassembleTestCellValidator()
    {
        // Test cell rules are added before cell group rules, which reverses the order used by the
        // remove-available validator.
        Include(new TestCellId<ExperimentDisassembleTestCell>());
        Include(new CellGroupId<ExperimentDisassembleTestCell>());
        
    }
}
