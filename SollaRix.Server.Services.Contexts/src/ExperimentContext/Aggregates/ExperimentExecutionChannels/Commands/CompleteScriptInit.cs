/*
 * Command marking that a composer's script initialisation has finished on one device channel,
 * identified through the composer, device and channel id interfaces.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;

[BelongsToAggregate(typeof(ExperimentExecutionChannelAggregate))]
public class CompleteScriptInit : CommandBase, IComposerId, IDeviceId, IChannelId
{
    public Guid ComposerId { get; set; }
    public Guid DeviceId { get; set; }
    public Guid ChannelId { get; set; }
}
