/*
 * Tracks which experiment execution channels run on which device channel and aborts them when that
 * channel is removed. A start event adds a row and a state change to Stopped deletes the matching
 * row. A ChannelRemoved event sends an abort command for every row on that device and channel.
 * Events come from both the experiment execution channel and channel aggregates through one
 * registered position. While RestoreRunning is true, replayed removals send no commands, but
 * starts and stops still rebuild the rows.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate;
using MediatR;
using Microsoft.Extensions.Logging;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Sagas.AbortExperiments;

public class AbortExperimentSaga : SagaBase
{
    private readonly ILogger<AbortExperimentSaga>                                                    _logger;
    private readonly IReadModelWriter<AbortExperiment>                                               _writer;
    private readonly IReadModelReader<AbortExperiment>                                               _reader;
    /// <summary>
    /// Abort commands go straight to this handler rather than through the mediator.
    /// </summary>
    private readonly IHandleCommand<AbortChannelExecutionChannelRemoval> _abortCellExecutionHandler;


    public AbortExperimentSaga(ILogger<AbortExperimentSaga>                                  logger,
                               ICatchupSubscriptionHandler                                   subscription,
                               IReadModelWriter<AbortExperiment>                             writer,
                               IReadModelReader<AbortExperiment>                             reader,
                               IAggregatePositionRepository<AbortExperimentSaga>             position,
                               SagaSettings                                                  sagaSettings,
                               IMediator                                                     mediator,
                               IHandleCommand<AbortChannelExecutionChannelRemoval> abortCellExecutionHandler)
        : base(subscription, logger, mediator, sagaSettings)
    {
        _logger                  = logger;
        _writer                  = writer;
        _reader                  = reader;
        _abortCellExecutionHandler = abortCellExecutionHandler;

        // Listing both aggregate types lets this saga receive events from both streams under a
        // single stored position.
        Register<AbortExperimentSaga>(position, new ProjectionSettings(
                                          new List<Type>
                                          {
                                              typeof(ExperimentExecutionChannelAggregate),
                                              typeof(ChannelAggregate)
                                          },
                                          typeof(AbortExperimentSaga)));

        subscription.RegisterEventHandler<ExperimentExecutionChannelStarted>(HandleAsync);
        subscription.RegisterEventHandler<StateChangedCellExecution>(HandleAsync);
        subscription.RegisterEventHandler<ChannelRemoved>(HandleAsync);
    }

    /// <summary>
    /// The removed channel is identified by the event's AggregateId. Rows are not deleted here;
    /// only a later Stopped state change removes them.
    /// </summary>
    private async Task HandleAsync(ChannelRemoved @event)
    {
        // Several rows may exist for the same device and channel, for example when a second start
        // arrives before the first stop; each of them is aborted.
        var abortQueries = _reader.Get().Where(item => item.DeviceId == @event.DeviceId && item.ChannelId == @event.AggregateId).ToList();
        if (abortQueries.Count > 0)
        {
            // Skipping during restore keeps replayed history from aborting executions a second
            // time.
            if (!RestoreRunning)
            {
                foreach (var abortQuery in abortQueries)
                {
                    _logger.LogInformation($"Aborting Experiment on ExperimentExecutionChannel {{{nameof(abortQuery.ExperimentCellId)}}} due to Channel-Removal",
                                           abortQuery.ExperimentCellId);
                    // Commands are awaited one after another, so an exception stops the loop and
                    // later rows get no command. IgnoreConcurrency is set and each command gets a
                    // fresh CorrelationId.
                    await _abortCellExecutionHandler.HandleAsync(new AbortChannelExecutionChannelRemoval
                    {
                        AggregateId       = abortQuery.ExperimentCellId,
                        ChannelId         = abortQuery.ChannelId,
                        DeviceId = abortQuery.DeviceId,
                        CorrelationId     = Guid.NewGuid(),
                        IgnoreConcurrency = true
                    }).ConfigureAwait(false);
                }
            }
        }
        else
        {
            _logger.LogDebug("Cannot find Channel. Maybe no Experiments are running on that Channel. Requested ChannelId: {ChannelId}", @event.AggregateId);
        }
    }

    private async Task HandleAsync(StateChangedCellExecution @event)
    {
        // Every state other than Stopped leaves the row in place, so the execution stays
        // abortable.
        if (@event.SimpleState == ExperimentExecutionSimpleState.Stopped)
        {
            // Matching on all three keys leaves rows of other executions on the same channel
            // untouched. Two rows sharing all three keys would make SingleOrDefault throw.
            var abort = _reader.Get().SingleOrDefault(item => item.ChannelId == @event.ChannelId && item.DeviceId == @event.DeviceId &&
                                                              item.ExperimentCellId == @event.AggregateId);
            if (abort != null)
            {
                _logger.LogTrace($"Removing ExperimentExecutionChannel {{{nameof(abort.ExperimentCellId)}}} from AbortChannel {{{nameof(abort.ChannelId)}}}",
                                 @event.AggregateId, @event.ChannelId);
                await _writer.DeleteAsync(abort).ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Each start gets a new random id and version 0, so it always adds a row instead of updating
    /// one. That is how several rows can exist for one channel.
    /// </summary>
    private Task HandleAsync(ExperimentExecutionChannelStarted @event)
    {
        _logger.LogTrace("Adding ExperimentExecutionChannel {ExperimentCellId} to AbortChannel {ChannelId}",
                         @event.AggregateId, @event.ChannelId);
        var item = new AbortExperiment(Guid.NewGuid(), 0)
        {
            ChannelId           = @event.ChannelId,
            DeviceId      = @event.DeviceId,
            ExperimentCellId = @event.AggregateId
        };
        return _writer.UpsertAsync(item);
    }
}
