/*
 * Names a test cell and a cell group for ExperimentDefinitionAggregate by their two ids. It has
 * the same fields as ExperimentDisassembleTestCell but implements fewer interfaces.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.SyncExperimentTestCell;

[BelongsToAggregate(typeof(ExperimentDefinitionAggregate), exposeAsEndpoint: false)]
public class ExperimentRemoveAvailableTestCell : CommandBase,
        ITestCellId,
        ICellGroupId
{
    /// <summary>
    /// Paired with CellGroupId, so the test cell is identified within one group.
    /// </summary>
    public Guid TestCellId { get; set; }

    public Guid CellGroupId { get; set; }
}
