/*
 * Internal command for TestCellAggregate, carrying the experiment and cell group ids that its
 * validator-component interfaces expose.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCellInExperiment;

[BelongsToAggregate(ofType: typeof(TestCellAggregate), isFromExternalApplication: false)]
public class RemoveTestCellAsAvailable : CommandBase, IExperimentId, ICellGroupId
{
    /// <summary>
    /// Both ids are init-only, so they cannot change once object initialization finishes.
    /// </summary>
    public Guid CellGroupId { get; init; }
    public Guid ExperimentId { get; init; }
}
