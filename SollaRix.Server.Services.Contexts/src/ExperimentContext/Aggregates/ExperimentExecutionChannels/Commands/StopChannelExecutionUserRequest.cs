/*
 * Stop command issued on user request for a device channel; it shares the abort interface with the
 * abort commands but adds WithoutReset, a flag they lack.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;

[BelongsToAggregate(typeof(ExperimentExecutionChannelAggregate))]
public class StopChannelExecutionUserRequest : CommandBase, IAbortChannelCommand, IDeviceId, IChannelId
{
    public Guid DeviceId { get; set; }

    public Guid ChannelId { get; set; }

    /// <summary>
    /// False unless the sender sets it.
    /// </summary>
    public bool WithoutReset { get; set; }
}
