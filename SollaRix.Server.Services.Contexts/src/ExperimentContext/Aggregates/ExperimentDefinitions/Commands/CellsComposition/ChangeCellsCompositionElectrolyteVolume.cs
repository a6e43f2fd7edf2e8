/*
 * Carries a decimal electrolyte volume for one cell group to ExperimentDefinitionAggregate. Unlike
 * its sibling composition commands, it implements only ICellGroupId and has no material id or
 * name.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellsComposition;

[BelongsToAggregate(typeof(ExperimentDefinitionAggregate), exposeAsEndpoint: false)]
public class ChangeCellsCompositionElectrolyteVolume : CommandBase,
                                                    ICellGroupId
{
    /// <summary>
    /// Has no initializer, so a command built without it carries 0.
    /// </summary>
    public decimal ElectrolyteVolume { get; set; }

    public Guid CellGroupId { get; set; }
}
