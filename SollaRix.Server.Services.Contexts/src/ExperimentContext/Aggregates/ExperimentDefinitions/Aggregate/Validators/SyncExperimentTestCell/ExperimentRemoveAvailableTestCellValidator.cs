/*
 * Checks ExperimentRemoveAvailableTestCell commands by including the CellGroupId and TestCellId
 * rule sets for this command type.
 */
using FluentValidation;
using JetBrains.Annotations;

using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.SyncExperimentTestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.SyncExperimentTestCell;

[UsedImplicitly(ImplicitUseTargetFlags.WithInheritors)]
public class ExperimentRemoveAvailableTestCellValidator : Contract.Infrastructure.Commands.CommandValidator<ExperimentRemoveAvailableTestCell>
{
    public ExperimentRemoveAvailableTestCellValidator()
    {
        // Cell group rules come first here, while the disassemble validator adds test cell rules
        // first. Otherwise the two include the same components.
        Include(new CellGroupId<ExperimentRemoveAvailableTestCell>());
        Include(new TestCellId<ExperimentRemoveAvailableTestCell>());
        
    }
}
