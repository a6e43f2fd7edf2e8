/*
 * Validates a ChangeCellsCompositionElectrolyte command only by merging in the shared
 * cell-group-id and composition rule sets, with no rules of its own.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composition;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellsComposition;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.CellsComposition;

public class ElectrolyteValidator : CommandValidator<ChangeCellsCompositionElectrolyte>
{
    public ElectrolyteValidator()
    {
        // The electrode 1 and electrode 2 validators include the same two components, so these
        // commands are checked the same way.
        Include(new CellGroupId<ChangeCellsCompositionElectrolyte>());
        Include(new Composition<ChangeCellsCompositionElectrolyte>());
    }
}
