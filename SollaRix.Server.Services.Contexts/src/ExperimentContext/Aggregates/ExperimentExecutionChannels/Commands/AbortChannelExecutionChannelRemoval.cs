/*
 * Command asking the channel aggregate to abort a channel's execution because of channel removal,
 * naming the target by device and channel ids and sharing the abort interface with the other
 * abort-style commands here.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;

[BelongsToAggregate(typeof(ExperimentExecutionChannelAggregate))]
public class AbortChannelExecutionChannelRemoval : CommandBase, IAbortChannelCommand, IDeviceId, IChannelId
{
    public Guid DeviceId { get; set; }

    public Guid ChannelId { get; set; }
}
