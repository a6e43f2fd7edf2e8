/*
 * Command that offers a tagged test cell to a cell group of an experiment. It also carries both
 * names and a hash string exposed through ITestCellHash.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCellInExperiment;

[BelongsToAggregate(typeof(TestCellAggregate), false)]
public class AddTestCellAsAvailable : CommandBase, ICellGroupId, IExperimentId, ICellTag, ITestCellHash
{
    /// <summary>
    /// The group and experiment ids are init-only. If they are never assigned, they stay
    /// Guid.Empty.
    /// </summary>
    public Guid CellGroupId { get; init; }
    public string CellGroupName { get; set; }
    public string ExperimentName { get; set; }
    public Guid ExperimentId { get; init; }
    public string CellTag { get; set; }
    /// <summary>
    /// The materials events use the same Hash property.
    /// </summary>
    public string Hash { get; set; }
}
