/*
 * Command with no payload beyond its base class, asking the channel aggregate to delete the
 * execution channel.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;

[BelongsToAggregate(typeof(ExperimentExecutionChannelAggregate))]
public class DeleteExperimentExecutionChannel : CommandBase
{
}
