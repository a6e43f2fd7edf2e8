/*
 * Validates ChangeCellGroupDescription by pairing the shared cell group id component with a
 * description component. Neither component takes a reader, so this validator needs no injected
 * dependencies.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellGroup;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.CellGroups;

public class ChangeCellGroupDescriptionValidator : CommandValidator<ChangeCellGroupDescription>
{
    public ChangeCellGroupDescriptionValidator()
    {
        Include(new CellGroupId<ChangeCellGroupDescription>());
        Include(new CellGroupDescription<ChangeCellGroupDescription>());
    }
}
