/*
 * Validates ChangeCellsCompositionUpperPlunger with two included components, the shared cell group
 * id rule and the Composition rule. It needs no reader and has a parameterless constructor, like
 * the other composition part validators.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composition;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellsComposition;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.CellsComposition;

public class UpperPlungerValidator : CommandValidator<ChangeCellsCompositionUpperPlunger>
{
    public UpperPlungerValidator()
    {
        Include(new CellGroupId<ChangeCellsCompositionUpperPlunger>());
        Include(new Composition<ChangeCellsCompositionUpperPlunger>());
    }
}
