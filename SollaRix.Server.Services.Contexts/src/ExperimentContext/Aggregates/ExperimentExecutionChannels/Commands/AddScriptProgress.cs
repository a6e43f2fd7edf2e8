/*
 * Command reporting a script's progress on one device channel as a decimal percentage; the type
 * itself places no bound on the value, such as 0 to 100.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;

[BelongsToAggregate(typeof(ExperimentExecutionChannelAggregate))]
public class AddScriptProgress : CommandBase, IDeviceId, IChannelId
{
    public decimal Percentage { get; set; }

    public Guid ChannelId { get; set; }

    public Guid DeviceId { get; set; }
}
