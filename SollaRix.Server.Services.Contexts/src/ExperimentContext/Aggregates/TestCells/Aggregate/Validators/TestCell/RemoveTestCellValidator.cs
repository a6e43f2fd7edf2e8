/*
 * Validates RemoveTestCell commands by requiring only a ChannelId that is set and not Guid.Empty,
 * with no device checks.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCell.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCell;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCell
{
    public class RemoveTestCellValidator : CommandValidator<RemoveTestCell>
    {
        public RemoveTestCellValidator()
        {
            Include(new ChannelId<RemoveTestCell>());
        }
    }
}
