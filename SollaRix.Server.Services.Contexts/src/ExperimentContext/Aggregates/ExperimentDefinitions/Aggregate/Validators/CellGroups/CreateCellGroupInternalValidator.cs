/*
 * Validates CreateCellGroupInternal with eight included components covering id, description, name,
 * cell count, temperature, test cell properties, composition and capabilities. Unlike the
 * number-of-cells change validator it takes no reader, and it uses the create variant of the
 * capability check, which is built without arguments.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composition;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellGroup;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.CellGroups;

public class CreateCellGroupInternalValidator : CommandValidator<CreateCellGroupInternal>
{
    public CreateCellGroupInternalValidator()
    {
        Include(new CellGroupId<CreateCellGroupInternal>());
        Include(new CellGroupDescription<CreateCellGroupInternal>());
        Include(new CellGroupName<CreateCellGroupInternal>());
        Include(new CellGroupNumberOfCells<CreateCellGroupInternal>());
        Include(new CellGroupTemperature<CreateCellGroupInternal>());
        Include(new TestCellsPropertiesList<CreateCellGroupInternal>());
        // This is the only component here that comes from the Composition components namespace
        // rather than the cell group set.
        Include(new CellsCompositionInternal<CreateCellGroupInternal>());
        Include(new CheckCapabilitiesCreateCellGroup<CreateCellGroupInternal>());
    }
}
