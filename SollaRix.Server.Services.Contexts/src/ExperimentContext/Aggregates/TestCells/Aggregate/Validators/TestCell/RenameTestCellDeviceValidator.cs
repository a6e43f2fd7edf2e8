/*
 * Validates RenameTestCellDevice commands by requiring the new DeviceName to be non-empty and
 * between 3 and 13 characters.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCell.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCell;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCell
{
    public class RenameTestCellDeviceValidator : CommandValidator<RenameTestCellDevice>
    {
        public RenameTestCellDeviceValidator()
        {
            Include(new DeviceName<RenameTestCellDevice>());
        }
    }
}
