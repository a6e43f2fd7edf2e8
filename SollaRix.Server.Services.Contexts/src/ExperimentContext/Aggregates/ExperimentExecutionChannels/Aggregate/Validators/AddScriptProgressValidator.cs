/*
 * Validates AddScriptProgress commands by including the shared ChannelId and DeviceId rule
 * components. Their checks on the channel and device identifiers are defined in those reusable
 * components, not in this class.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators
{
    public class AddScriptProgressValidator : CommandValidator<AddScriptProgress>
    {
        public AddScriptProgressValidator()
        {
            Include(new ChannelId<AddScriptProgress>());
            Include(new DeviceId<AddScriptProgress>());
        }
    }
}
