/*
 * Validates a ChangeCellsCompositionElectrode1 command only by merging in the shared cell-group-id
 * and composition rule sets, with no rules of its own.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composition;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellsComposition;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.CellsComposition;

public class Electrode1Validator : CommandValidator<ChangeCellsCompositionElectrode1>
{
    public Electrode1Validator()
    {
        // Both included validators are generic over the command type, so the same rule sets serve
        // the electrode 2 and electrolyte commands unchanged.
        Include(new CellGroupId<ChangeCellsCompositionElectrode1>());
        Include(new Composition<ChangeCellsCompositionElectrode1>());
    }
}
