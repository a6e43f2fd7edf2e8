/*
 * Validates ChangeCellGroupNumberOfCellsInternal by including four shared components, for the id,
 * the changed cell count, the test cell property list and capabilities. Only the capability check
 * receives the injected CellGroup reader; the other three are built without arguments.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsGroups;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellGroup;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.CellGroups;

public class ChangeNumberOfCellsInternalValidator : CommandValidator<ChangeCellGroupNumberOfCellsInternal>
{
    public ChangeNumberOfCellsInternalValidator(IReadModelReader<CellGroup> cellGroupReader)
    {
        Include(new CellGroupId<ChangeCellGroupNumberOfCellsInternal>());
        Include(new CellGroupChangeNumberOfCells<ChangeCellGroupNumberOfCellsInternal>());
        Include(new TestCellsPropertiesList<ChangeCellGroupNumberOfCellsInternal>());
        // This component receives the CellGroup read model reader and is included last, after the
        // count and property list components.
        Include(new CheckCapabilitiesChangeNumberOfCells<ChangeCellGroupNumberOfCellsInternal>(cellGroupReader));
    }
}
