/*
 * Validates AbortChannelExecutionCellRemoval commands by including the shared DeviceId and
 * ChannelId rule components. The actual checks on the device and channel identifiers live in those
 * components, not here.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators
{
    public class AbortChannelExecutionCellRemovalValidator : CommandValidator<AbortChannelExecutionCellRemoval>
    {
        public AbortChannelExecutionCellRemovalValidator()
        {
            Include(new DeviceId<AbortChannelExecutionCellRemoval>());
            Include(new ChannelId<AbortChannelExecutionCellRemoval>());
        }
    }
}
