/*
 * Validates ChangeCellsCompositionLowerPlunger with the cell group id component and the generic
 * Composition component. Apart from the command type, it is built exactly like the upper plunger,
 * sealing ring and insulation sleeve validators and takes no injected dependencies.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composition;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellsComposition;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.CellsComposition;

public class LowerPlungerValidator : CommandValidator<ChangeCellsCompositionLowerPlunger>
{
    public LowerPlungerValidator()
    {
        Include(new CellGroupId<ChangeCellsCompositionLowerPlunger>());
        Include(new Composition<ChangeCellsCompositionLowerPlunger>());
    }
}
