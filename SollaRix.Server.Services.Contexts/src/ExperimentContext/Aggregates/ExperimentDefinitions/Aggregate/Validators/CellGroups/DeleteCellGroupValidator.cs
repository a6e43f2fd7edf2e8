/*
 * Validates DeleteCellGroup with only the shared cell group id component, which is the one
 * component that every validator in these files includes.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellGroup;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.CellGroups;

public class DeleteCellGroupValidator : CommandValidator<DeleteCellGroup>
{
    public DeleteCellGroupValidator()
    {
        Include(new CellGroupId<DeleteCellGroup>());
    }
}
