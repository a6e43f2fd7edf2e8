/*
 * Defines a command that identifies one logged measurement to remove from an existing experiment
 * execution by its channel id and log measurement id.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Commands;

[BelongsToAggregate(typeof(ExperimentExecutionAggregate), isCreateCommand: false)]
public class DeleteMeasurementLog : CommandBase
{
    public Guid ChannelId { get; set; }

    public Guid LogMeasurementId { get; set; }
}
