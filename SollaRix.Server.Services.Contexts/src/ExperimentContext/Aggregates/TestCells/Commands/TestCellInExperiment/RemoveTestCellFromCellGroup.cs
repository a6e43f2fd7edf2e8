/*
 * Internal command for TestCellAggregate that identifies an experiment, a cell group and an
 * experiment cell through three validator-component interfaces.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCellInExperiment;

[BelongsToAggregate(ofType: typeof(TestCellAggregate), isFromExternalApplication: false)]
public class RemoveTestCellFromCellGroup : CommandBase, IExperimentId, ICellGroupId, IExperimentCellId
{
    public Guid ExperimentId { get; init; }
    public Guid CellGroupId { get; init; }
    /// <summary>
    /// Unlike the two init-only ids above, this id has a public setter, so it can still be assigned
    /// after construction.
    /// </summary>
    public Guid ExperimentCellId { get; set; }
}
