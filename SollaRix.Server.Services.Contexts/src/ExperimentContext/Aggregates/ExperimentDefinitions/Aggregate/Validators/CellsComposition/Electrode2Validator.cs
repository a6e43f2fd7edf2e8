/*
 * Validates a ChangeCellsCompositionElectrode2 command only by merging in the shared cell-group-id
 * and composition rule sets, with no rules of its own.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composition;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellsComposition;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.CellsComposition;

public class Electrode2Validator : CommandValidator<ChangeCellsCompositionElectrode2>
{
    public Electrode2Validator()
    {
        // Included rules run with this validator's own, so any change to the shared CellGroupId or
        // Composition validators changes this command's checks as well.
        Include(new CellGroupId<ChangeCellsCompositionElectrode2>());
        Include(new Composition<ChangeCellsCompositionElectrode2>());
    }
}
