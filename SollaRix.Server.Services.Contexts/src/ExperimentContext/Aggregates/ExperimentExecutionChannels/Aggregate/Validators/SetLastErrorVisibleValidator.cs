/*
 * Validates SetLastErrorVisible commands by including only the MeasurementId and ChannelId rule
 * components. Unlike most channel commands here, no DeviceId component is included.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators
{
    public class SetLastErrorVisibleValidator : CommandValidator<SetLastErrorVisible>
    {
        public SetLastErrorVisibleValidator()
        {
            Include(new MeasurementId<SetLastErrorVisible>());
            Include(new ChannelId<SetLastErrorVisible>());
        }
    }
}
