/*
 * Validates StartExperimentExecutionChannel commands, although the class name says Create. It
 * includes the shared ChannelId and DeviceId rule components, which hold the actual identifier
 * checks.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators
{
    public class CreateExperimentExecutionChannelValidator : CommandValidator<StartExperimentExecutionChannel>
    {
        public CreateExperimentExecutionChannelValidator()
        {
            Include(new ChannelId<StartExperimentExecutionChannel>());
            Include(new DeviceId<StartExperimentExecutionChannel>());
        }
    }
}
