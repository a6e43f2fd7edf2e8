/*
 * Validates ChangeCellsCompositionSealingRing with the cell group id component and Composition.
 * Because Composition is generic over the command type, its rules are written once and reused
 * across all the composition part commands.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composition;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellsComposition;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.CellsComposition;

public class SealingRingValidator : CommandValidator<ChangeCellsCompositionSealingRing>
{
    public SealingRingValidator()
    {
        Include(new CellGroupId<ChangeCellsCompositionSealingRing>());
        Include(new Composition<ChangeCellsCompositionSealingRing>());
    }
}
