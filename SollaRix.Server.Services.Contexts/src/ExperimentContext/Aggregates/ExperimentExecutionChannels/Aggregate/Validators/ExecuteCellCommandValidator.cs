/*
 * Validates ExecuteCellCommand commands by including the shared CellExecutionStatus, ChannelId and
 * DeviceId rule components. The requested status and both identifiers are checked by the rules
 * defined in those components.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators
{
    public class ExecuteCellCommandValidator : CommandValidator<ExecuteCellCommand>
    {
        public ExecuteCellCommandValidator()
        {
            Include(new CellExecutionStatus<ExecuteCellCommand>());
            Include(new ChannelId<ExecuteCellCommand>());
            Include(new DeviceId<ExecuteCellCommand>());
        }
    }
}
