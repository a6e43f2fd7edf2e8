/*
 * Validates SetCompositionAsTemplate with only the cell group id component. Unlike the part-change
 * validators in this folder, it includes no Composition component and imports no composition
 * components namespace.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellsComposition;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.CellsComposition;

public class SetCompositionTemplateValidator : CommandValidator<SetCompositionAsTemplate>
{
    public SetCompositionTemplateValidator()
    {
        Include(new CellGroupId<SetCompositionAsTemplate>());
    }
}
