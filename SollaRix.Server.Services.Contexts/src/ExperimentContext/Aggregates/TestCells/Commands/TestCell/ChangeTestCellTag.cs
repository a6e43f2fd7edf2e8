/*
 * Command that carries a new tag for an existing test cell. Like every command in this set except
 * CreateTestCell, it is bound to TestCellAggregate with the flag false.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCell.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCell;

[BelongsToAggregate(typeof(TestCellAggregate), false)]
public class ChangeTestCellTag : CommandBase, ICellTag
{
    /// <summary>
    /// The tag is null if the sender leaves it out. It is exposed through ICellTag.
    /// </summary>
    public string CellTag { get; set; }
}
