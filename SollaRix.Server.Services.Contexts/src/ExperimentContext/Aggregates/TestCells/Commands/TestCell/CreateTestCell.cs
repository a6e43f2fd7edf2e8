/*
 * Command that carries a tag, Eeprom content and a pat-button flag for a new test cell. It is the
 * only command in this set bound to TestCellAggregate with the flag true.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCell.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCell;

[BelongsToAggregate(typeof(TestCellAggregate), true)]
public class CreateTestCell : CommandBase, ICellTag, IEepromContent
{
    public string CellTag { get; set; }
    public string EepromContent { get; set; }
    /// <summary>
    /// No marker interface covers this flag, so it stays false unless the sender sets it.
    /// </summary>
    public bool HasPatButton { get; set; }
}
