/*
 * Validates ChangeCellsCompositionInsualtionSleeve with the cell group id rule plus the generic
 * Composition component. The lower plunger, upper plunger and sealing ring validators include the
 * same component type, so a change to Composition affects all four composition commands.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composition;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellsComposition;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.CellsComposition;

public class InsulationSleeveValidator : CommandValidator<ChangeCellsCompositionInsualtionSleeve>
{
    public InsulationSleeveValidator()
    {
        Include(new CellGroupId<ChangeCellsCompositionInsualtionSleeve>());
        Include(new Composition<ChangeCellsCompositionInsualtionSleeve>());
    }
}
