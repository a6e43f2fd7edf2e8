/*
 * Internal command for TestCellAggregate carrying one cell group name, kept as a separate type
 * from the Available variant.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCellInExperiment;

[BelongsToAggregate(ofType: typeof(TestCellAggregate), isFromExternalApplication: false)]
public class TestCellRenameCellGroup : CommandBase
{
    /// <summary>
    /// Null until assigned; default! only hides the nullable warning.
    /// </summary>
    public string CellGroupName { get; set; } = default!;
}
