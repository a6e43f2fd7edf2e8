/*
 * Command for TestCellAggregate that adds no properties to CommandBase, so only its type tells the
 * request apart.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCell;

[BelongsToAggregate(typeof(TestCellAggregate), false)]
public class DisassembleTestCell : CommandBase
{
}
