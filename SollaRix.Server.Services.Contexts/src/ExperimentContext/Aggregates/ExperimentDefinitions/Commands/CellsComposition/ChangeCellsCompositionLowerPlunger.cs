/*
 * Carries a cell group id, a material id and a name to ExperimentDefinitionAggregate as a
 * data-only command. It implements the same two interfaces as the other composition commands, and
 * handlers can only tell it apart by its type.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composition;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellsComposition;

[BelongsToAggregate(typeof(ExperimentDefinitionAggregate), exposeAsEndpoint: false)]
public class ChangeCellsCompositionLowerPlunger : CommandBase,
                                                    ICellGroupId,
                                                    ICellsComposition
{
    /// <summary>
    /// The material and name are scoped to this cell group. The command does not carry an
    /// experiment id of its own.
    /// </summary>
    public Guid CellGroupId { get; set; }

    public Guid MaterialId { get; set; }

    public string Name { get; set; }
}
