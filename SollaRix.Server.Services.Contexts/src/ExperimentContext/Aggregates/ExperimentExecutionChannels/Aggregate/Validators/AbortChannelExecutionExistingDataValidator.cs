/*
 * Validates AbortChannelExecutionExistingData commands by including the shared DeviceId and
 * ChannelId rule components. The checks on the device and channel identifiers are defined inside
 * those reusable components.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators
{
    public class AbortChannelExecutionExistingDataValidator : CommandValidator<AbortChannelExecutionExistingData>
    {
        public AbortChannelExecutionExistingDataValidator()
        {
            Include(new DeviceId<AbortChannelExecutionExistingData>());
            Include(new ChannelId<AbortChannelExecutionExistingData>());
        }
    }
    
}
