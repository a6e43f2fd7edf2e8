/*
 * Validates CompleteScriptInit commands by including the shared ComposerId, ChannelId and DeviceId
 * rule components. All three identifiers are checked by the rules defined in those reusable
 * components.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators
{
    public class CompleteScriptInitValidator : CommandValidator<CompleteScriptInit>
    {
        public CompleteScriptInitValidator()
        {
            Include(new ComposerId<CompleteScriptInit>());
            Include(new ChannelId<CompleteScriptInit>());
            Include(new DeviceId<CompleteScriptInit>());
        }
    }
}
