/*
 * Command replacing a channel's custom script for a composer, given as an array of 16-bit unsigned
 * values with a hash string, and linking it to an experiment and a newly assigned cell group.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;

[BelongsToAggregate(typeof(ExperimentExecutionChannelAggregate))]
public class UpdateCustomScriptExperimentExecutionChannel : CommandBase, IComposerId, IChannelId, IDeviceId, IUpdateCustomScriptExperimentExecutionChannel, IExperimentId, ICellGroupId
{
    /// <summary>
    /// Id of the corresponding composer
    /// </summary>
    public Guid ComposerId { get; set; }

    public Guid ChannelId { get; set; }

    public Guid DeviceId { get; set; }

    /// <summary>
    /// Body, hash, experiment id and cell group id are init-only, so they are fixed once the object
    /// is built, while the composer, channel and device ids stay settable afterwards.
    /// </summary>
    public ushort[]? CustomScriptBody { get; init; }
    
    public string? CustomScriptHash { get; init; }

    public Guid ExperimentId { get; init; }

    /// <summary>
    /// Identifier of the newly assigned experiment's cells group
    /// </summary>
    public Guid CellGroupId { get; init; }
}
