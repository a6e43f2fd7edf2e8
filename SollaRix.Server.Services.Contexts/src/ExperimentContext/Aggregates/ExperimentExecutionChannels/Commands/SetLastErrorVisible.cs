/*
 * Command making the channel's last error visible, carrying its severity, message text and the
 * time reported by the hardware, tied to a measurement and a channel. Unlike most commands here it
 * has no device id.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Saga.StreamLogExecutions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;

[BelongsToAggregate(typeof(ExperimentExecutionChannelAggregate))]
public class SetLastErrorVisible : CommandBase, IMeasurementId, IChannelId
{
    public Guid MeasurementId { get; set; }
    public Guid ChannelId { get; set; }

    public ControllerLogDataSeverity Severity { get; set; }

    public string? Message { get; set; }

    public TimeSpan TimeFromHardware { get; set; }
}
