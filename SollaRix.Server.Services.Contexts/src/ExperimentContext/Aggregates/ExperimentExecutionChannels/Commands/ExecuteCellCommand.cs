/*
 * Command telling one device channel to run a cell execution command. Command is a nullable enum,
 * so an unset value arrives as null rather than as the enum's first member.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;

[BelongsToAggregate(typeof(ExperimentExecutionChannelAggregate))]
public class ExecuteCellCommand : CommandBase, IDeviceId, IChannelId, ICellExecutionCommand
{
    public CellExecutionCommandEnum? Command { get; set; }

    public Guid ChannelId { get; set; }

    public Guid DeviceId { get; set; }
}
