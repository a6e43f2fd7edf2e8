/*
 * Validates ChangeCellGroupTemperature with the cell group id rule and the temperature rule.
 * CreateCellGroupInternalValidator includes the same temperature component type, so temperature
 * checks stay alike for creating and changing a group.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellGroup;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.CellGroups;

public class ChangeTemperatureValidator : CommandValidator<ChangeCellGroupTemperature>
{
    public ChangeTemperatureValidator()
    {
        Include(new CellGroupId<ChangeCellGroupTemperature>());
        Include(new CellGroupTemperature<ChangeCellGroupTemperature>());
    }
}
