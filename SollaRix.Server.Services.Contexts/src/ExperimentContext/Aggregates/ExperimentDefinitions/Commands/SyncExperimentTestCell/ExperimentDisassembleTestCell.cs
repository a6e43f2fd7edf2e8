/*
 * Identifies one test cell and one cell group for ExperimentDefinitionAggregate through two ids.
 * It imports interfaces from the cell group, cells assembly and test cell sync namespaces and adds
 * no logic.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.SyncExperimentTestCell;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.SyncExperimentTestCell;

[BelongsToAggregate(typeof(ExperimentDefinitionAggregate), exposeAsEndpoint: false)]
public class ExperimentDisassembleTestCell : CommandBase,
                                           ITestCellId,
                                           ICellGroupId
{
    /// <summary>
    /// Read together with CellGroupId below, so a test cell is named in the context of a particular
    /// group.
    /// </summary>
    public Guid TestCellId { get; set; }

    public Guid CellGroupId { get; set; }
}
