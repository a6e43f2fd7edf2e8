/*
 * Validates RenameTestCellChannel commands by requiring the new ChannelName to be non-null and
 * between 1 and 50 characters.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCell.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCell;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCell
{
    public class RenameTestCellChannelValidator : CommandValidator<RenameTestCellChannel>
    {
        public RenameTestCellChannelValidator()
        {
            Include(new ChannelName<RenameTestCellChannel>());
        }
    }
}
