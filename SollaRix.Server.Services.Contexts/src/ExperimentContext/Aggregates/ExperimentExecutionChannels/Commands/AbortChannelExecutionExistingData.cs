/*
 * Abort command with the same shape as the channel-removal abort: device and channel ids behind
 * the same interfaces, so code that sees only IAbortChannelCommand cannot tell them apart and only
 * the concrete type does.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;

[BelongsToAggregate(typeof(ExperimentExecutionChannelAggregate))]
public class AbortChannelExecutionExistingData : CommandBase, IAbortChannelCommand, IDeviceId, IChannelId
{
    public Guid DeviceId { get; set; }

    public Guid ChannelId { get; set; }
}
