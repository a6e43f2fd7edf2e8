/*
 * Validates RenameCellGroup with the cell group id component and the name component.
 * CreateCellGroupInternalValidator uses the same CellGroupName type, so naming rules match between
 * creating and renaming a group.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellGroup;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.CellGroups;

public class RenameCellGroupValidator : CommandValidator<RenameCellGroup>
{
    public RenameCellGroupValidator()
    {
        Include(new CellGroupId<RenameCellGroup>());
        Include(new CellGroupName<RenameCellGroup>());
    }
}
