/*
 * Validates AbortChannelExecutionChannelRemoval commands by including the shared DeviceId and
 * ChannelId rule components. The checks on the command's device and channel identifiers are
 * defined in those components.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators
{
    public class AbortChannelExecutionChannelRemovalValidator : CommandValidator<AbortChannelExecutionChannelRemoval>
    {
        public AbortChannelExecutionChannelRemovalValidator()
        {
            Include(new DeviceId<AbortChannelExecutionChannelRemoval>());
            Include(new ChannelId<AbortChannelExecutionChannelRemoval>());
        }
    }
    
}
