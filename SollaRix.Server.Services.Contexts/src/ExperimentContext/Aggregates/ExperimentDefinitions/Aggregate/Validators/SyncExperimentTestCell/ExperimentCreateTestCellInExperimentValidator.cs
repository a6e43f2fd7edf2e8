/*
 * Checks ExperimentCreateTestCellInExperiment commands by merging six shared rule sets from the
 * CellGroups and CellsAssembly component namespaces. They cover the cell group id, cell tag,
 * experiment cell id, test cell id and both electrode weights.
 */
using FluentValidation;
using JetBrains.Annotations;

using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.SyncExperimentTestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.SyncExperimentTestCell;

[UsedImplicitly(ImplicitUseTargetFlags.WithInheritors)]
public class ExperimentCreateTestCellInExperimentValidator : Contract.Infrastructure.Commands.CommandValidator<ExperimentCreateTestCellInExperiment>
{
    public ExperimentCreateTestCellInExperimentValidator()
    {
        Include(new CellGroupId<ExperimentCreateTestCellInExperiment>());
        Include(new CellTag<ExperimentCreateTestCellInExperiment>());
        Include(new ExperimentCellId<ExperimentCreateTestCellInExperiment>());
        Include(new TestCellId<ExperimentCreateTestCellInExperiment>());
        // Electrode1Weight and Electrode2Weight are separate components, so the rules for each
        // electrode's weight can be changed independently.
        Include(new Electrode1Weight<ExperimentCreateTestCellInExperiment>());
        Include(new Electrode2Weight<ExperimentCreateTestCellInExperiment>());
        
    }
}
