/*
 * Validates InsertTestCell commands by combining four components. Together they require a
 * non-empty DeviceId and ChannelId, a device name of 3 to 13 characters and a channel name of 1 to
 * 50 characters.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCell.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCell;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCell
{
    public class InsertTestCellValidator : CommandValidator<InsertTestCell>
    {
        public InsertTestCellValidator()
        {
            // Each included component adds its own rules, so the command must satisfy every one of
            // them.
            Include(new DeviceId<InsertTestCell>());
            Include(new ChannelId<InsertTestCell>());
            Include(new DeviceName<InsertTestCell>());
            Include(new ChannelName<InsertTestCell>());
        }
    }
}
