/*
 * Keeps a read model of experiment streams and deletes streams from the stream repository once
 * they are no longer used. Event handlers record which execution a measurement stream belongs to,
 * delete unused streams when an execution is deleted, and flag streams whose subscription is still
 * running; channel created and unavailable events maintain a separate ignore list. Subscription
 * start and drop notices arrive through a bounded in-memory channel whose writer is handed out by
 * GetWriter, and one background loop started in the constructor drains it. When a drop notice
 * arrives for a flagged stream, that stream is deleted then, so a stream with a live subscription
 * is only removed after the subscription ends.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Streams;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Events;
using Microsoft.Extensions.Logging;
using MediatR;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentStreamCleanupSaga
{
    /// <summary>
    /// Ignore-list entry of which only ResponseId is used: ChannelCreated adds one for the
    /// channel's aggregate id and ChannelUnavailable removes it, and while it exists
    /// ProcessCleanupAsync skips every notice for that id.
    /// </summary>
    [CollectionName(nameof(ExperimentStreamInfo) + "s")]
    public class ExperimentStreamIgnoreInfo : ResponseBase
    {
        public ExperimentStreamIgnoreInfo(Guid responseId, long versionNumber)
            : base(responseId, versionNumber)
        {
        }
    }

    public class ExperimentStreamCleanupSaga : SagaBase, IExperimentStreamChannelProvider
    {
        private readonly IStreamRepository _streamRepository;
        private readonly IReadModelReader<ExperimentStreamInfo> _reader;
        private readonly IReadModelWriter<ExperimentStreamInfo> _writer;
        private readonly IReadModelReader<ExperimentStreamIgnoreInfo> _ignoredStreamsReader;
        private readonly IReadModelWriter<ExperimentStreamIgnoreInfo> _ignoredStreamsWriter;
        private readonly ILogger<ExperimentStreamCleanupSaga> _logger;
        /// <summary>
        /// Queue between the external writers obtained from GetWriter and the single reader loop in
        /// StartReadStreamInfoAsync.
        /// </summary>
        private readonly Channel<ExperimentStreamChannelInfo> _incomingStreamsChannel;

        /// <summary>
        /// To avoid the CTS being garbage collected, a new cancellation token source is created and never disposed:
        /// https://github.com/dotnet/runtime/issues/79936#issuecomment-1591395755
        /// </summary>
        private readonly CancellationToken _readStreamInfoToken;

        public ExperimentStreamCleanupSaga(IReadModelReader<ExperimentStreamInfo> reader,
            IReadModelWriter<ExperimentStreamInfo> writer,
            IReadModelReader<ExperimentStreamIgnoreInfo> ignoredStreamsReader,
            IReadModelWriter<ExperimentStreamIgnoreInfo> ignoredStreamsWriter,
            ICatchupSubscriptionHandler subscription,
            IStreamRepository streamRepository,
            IMediator mediator, SagaSettings settings, IAggregatePositionRepository<ExperimentStreamCleanupSaga> position,
            ILogger<ExperimentStreamCleanupSaga> logger) 
            : base(subscription, logger, mediator, settings)
        {
            // Only the token is kept and no reference to its source remains, so nothing here can
            // cancel it; the reader loop ends only when the channel is completed or the loop
            // itself throws.
            _readStreamInfoToken = new CancellationTokenSource().Token;
            _logger = logger;
            _reader = reader;
            _writer = writer;
            _ignoredStreamsReader = ignoredStreamsReader;
            _ignoredStreamsWriter = ignoredStreamsWriter;
            _streamRepository = streamRepository;
            // Subscribes the saga to events of execution, execution-channel and device channel
            // aggregates, with its position tracked by the given repository.
            Register<ExperimentStreamCleanupSaga>(position, new ProjectionSettings(new[]
            {
                typeof(ExperimentExecutionAggregate),
                typeof(ExperimentExecutionChannelAggregate),
                typeof(ChannelAggregate)
            }, typeof(ExperimentStreamCleanupSaga)));

            subscription.RegisterEventHandler<MeasurementToCellAdded>(HandleAsync);
            subscription.RegisterEventHandler<ExecutionDeleted>(HandleAsync);
            subscription.RegisterEventHandler<ChannelCreated>(HandleAsync);
            subscription.RegisterEventHandler<ChannelUnavailable>(HandleAsync);
            // Holds at most 1000 queued notices; in Wait mode a writer awaiting WriteAsync is held
            // back while the queue is full instead of items being dropped, and SingleReader
            // matches the one loop below.
            _incomingStreamsChannel =
                Channel.CreateBounded<ExperimentStreamChannelInfo>(new BoundedChannelOptions(1000)
                {
                    SingleWriter = false,
                    SingleReader = true,
                    FullMode = BoundedChannelFullMode.Wait,
                });


            // Starts the reader loop from the constructor so notices can be queued as soon as the
            // saga exists; the returned task is not awaited.
            Task.Factory.StartNew(StartReadStreamInfoAsync, _readStreamInfoToken, TaskCreationOptions.LongRunning,
                TaskScheduler.Default);
        }

        /// <summary>
        /// Exposes only the writer side; callers queue start and drop notices here and the loop
        /// processes them in queue order.
        /// </summary>
        public ChannelWriter<ExperimentStreamChannelInfo> GetWriter()
        {
            return _incomingStreamsChannel.Writer;
        }


        private async Task StartReadStreamInfoAsync()
        {
            try
            {
                ChannelReader<ExperimentStreamChannelInfo> reader = _incomingStreamsChannel.Reader;
                while (true)
                {
                    // Drains everything already queued before waiting again; items are processed
                    // one at a time, so notices for the same stream are applied in the order they
                    // were written.
                    while (reader.TryRead(out var readItem))
                    {
                        try
                        {
                            // A failure on one item is logged by the catch below and the next item
                            // is read, so one bad notice does not stop the loop.
                            await ProcessCleanupAsync(readItem).ConfigureAwait(false);
                        }
                        catch (Exception ex)
                        {
                            Logger.LogError(ex, "Error processing ExperimentStreamInfo Channel item");
                        }
                    }

                    // WaitToReadAsync returns false only once the channel is completed and empty,
                    // which ends the loop; otherwise the drain above runs again.
                    if (await reader.WaitToReadAsync(_readStreamInfoToken).ConfigureAwait(false))
                    {
                        continue;
                    }

                    Logger.LogInformation("ExperimentStreamInfo Channel reading  finished");
                    break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from processing a single item are logged and the loop continues;
                // only failures of the loop itself end up here.
                Logger.LogError(ex, "Error processing ExperimentStreamInfo Channel");
            }
        }

        /// <summary>
        /// Records a start or drop notice in the stream read model and, on a drop, removes the
        /// stream if its experiment was deleted in the meantime.
        /// </summary>
        private async Task ProcessCleanupAsync(ExperimentStreamChannelInfo readItem)
        {
            // Ids on the ignore list, that is channels created and not yet unavailable, get no
            // read-model entry at all.
            if (ShouldBeIgnored(readItem.StreamId) == true)
            {
                return;
            }

            // SingleOrDefault throws if two entries share the id; that exception reaches the
            // per-item catch in the reader loop.
            var experimentStream = _reader.Get()
                .SingleOrDefault(stream => stream.ResponseId == readItem.StreamId);
            if (experimentStream == null)
            {
                //the stream was not previously mentioned in events, so there is no other info about it
                experimentStream = new ExperimentStreamInfo(readItem.StreamId, 0, Guid.Empty,
                    readItem.StreamName,
                    readItem.Started);
            }
            else
            {
                //update in case we previously did not know even the name of the stream
                experimentStream.StreamName = readItem.StreamName;
                // SubscriptionRunning mirrors the latest notice, true after a start and false
                // after a drop, and ExecutionDeleted uses it to choose between deleting and
                // flagging.
                experimentStream.SubscriptionRunning = readItem.Started;
            }

            // The upsert comes before the dormant check, so a dropped stream is first marked as
            // not running and then possibly removed.
            await _writer.UpsertAsync(experimentStream).ConfigureAwait(false);

            // Example: an execution was deleted while this subscription ran, so
            // BelongingExperimentHasBeenDeleted was set; a later notice with Started false reaches
            // this branch and both the stream and its entry are removed.
            if (!readItem.Started)
            {
                await OnDroppedSubscriptionDeleteDormantStreamAsync(readItem.StreamId).ConfigureAwait(false);
            }
        }

        private Task HandleAsync(MeasurementToCellAdded @event)
        {
            Logger.LogDebug(
                "MeasurementToCellAdded: Now Looking up ExperimentStreamInfo to store relevant measurement data of the experiment stream, ExperimentName: {Name}, ExperimentId:{ExperimentId} MeasurementId: {MeasurementId}",
                @event.ExperimentName, @event.ExperimentExecutionId, @event.MeasurementId);
            // The measurement id serves as the stream id. A new entry gets an empty name and
            // SubscriptionRunning false until a channel notice fills them in; an existing entry
            // keeps its name and running state and only gains the execution id.
            var experimentStream = _reader.Get()
                .SingleOrDefault(stream => stream.ResponseId == @event.MeasurementId);
            if (experimentStream == null)
            {
                //the stream was not previously mentioned in events, so there is no other info about it
                experimentStream = new ExperimentStreamInfo(@event.MeasurementId, 0,
                    @event.ExperimentExecutionId, string.Empty, false);
            }
            else
            {
                //update in case we previously did not know the experiment id 
                experimentStream.ExperimentId = @event.ExperimentExecutionId;
            }

            return _writer.UpsertAsync(experimentStream);
        }

        /// <summary>
        /// Two passes over the deleted execution's streams: those without a running subscription
        /// are deleted now, those still subscribed are only flagged and are removed later when
        /// their drop notice arrives.
        /// </summary>
        private async Task HandleAsync(ExecutionDeleted @event)
        {
            var experimentStreams = _reader.Get()
                .Where(stream => stream.SubscriptionRunning == false && stream.ExperimentId == @event.AggregateId)
                .ToList();

            if (experimentStreams.Count > 0)
            {
                _logger.LogInformation(
                    "ExecutionDeleted, ExperimentId:{ExperimentId}, now clean up {Count} unused streams whose subscriptions have been dropped.",
                    @event.AggregateId, experimentStreams.Count);


                foreach (var stream in experimentStreams)
                {
                    // DeleteStreamAsync logs and swallows its own failures, so the read-model
                    // entry is deleted next even when the repository deletion did not succeed.
                    await DeleteStreamAsync(stream).ConfigureAwait(false);

                    await _writer.DeleteAsync(stream).ConfigureAwait(false);
                }
            }

            // Re-read after the deletions; the entries removed above all had SubscriptionRunning
            // false, so this set cannot overlap them.
            var experimentStreamsWithRunningSubscription = _reader.Get()
                .Where(stream => stream.SubscriptionRunning == true && stream.ExperimentId == @event.AggregateId)
                .ToList();
            if (experimentStreamsWithRunningSubscription.Count > 0)
            {
                _logger.LogInformation(
                    "ExecutionDeleted, ExperimentId:{ExperimentId}, set Experiment-Deleted flag on {Count} streams, as one or more subscriptions are still running and the belonging experiment now is deleted.",
                    @event.AggregateId, experimentStreamsWithRunningSubscription.Count);

                foreach (var stream in experimentStreamsWithRunningSubscription)
                {
                    stream.BelongingExperimentHasBeenDeleted = true;
                    await _writer.UpsertAsync(stream).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// When a subscription to such a stream is dropped, we can delete the whole stream from EventStore again, because the data can be easily retrieved with further subscriptions.
        /// </summary>
        /// <param name="streamId"></param>
        private async Task OnDroppedSubscriptionDeleteDormantStreamAsync(Guid streamId)
        {
            // Only an entry flagged by ExecutionDeleted matches; a drop for a stream whose
            // experiment still exists leaves both stream and entry in place.
            var dormantStream = _reader.Get()
                .SingleOrDefault(stream =>
                    stream.ResponseId == streamId && stream.BelongingExperimentHasBeenDeleted);
            if (dormantStream != null)
            {
                //when dropping last subscription - the experiment has been deleted in the meantime - so the stream is no longer used
                _logger.LogInformation(
                    "ChannelItem: SubscriptionDropped, stream is dormant: Delete stream {StreamId} from Eventstore.",
                    streamId);
                await DeleteStreamAsync(dormantStream).ConfigureAwait(false);

                await _writer.DeleteAsync(dormantStream).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Checks existence first so a missing stream yields a warning rather than a delete call;
        /// any exception is logged and not rethrown, so callers carry on with their own cleanup.
        /// </summary>
        private async Task DeleteStreamAsync(ExperimentStreamInfo streamInfo)
        {
            try
            {
                var exists = await _streamRepository.ExistsAsync(streamInfo.ResponseId)
                    .ConfigureAwait(false);
                if (exists)
                {
                    Logger.LogInformation("Erase stream from StreamRepository:{Id}, name:{Name}", streamInfo.ResponseId, streamInfo.StreamName);
                    await _streamRepository.DeleteAsync(streamInfo.ResponseId).ConfigureAwait(false);
                }
                else
                {
                    Logger.LogWarning("Could not delete stream {Name}, stream doesn't exist!", streamInfo.StreamName);
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Could not delete stream {Name}!", streamInfo.StreamName);
            }
        }

        /// <summary>
        /// True when an ignore entry exists for the id; SingleOrDefault throws if the ignore list
        /// holds the id twice.
        /// </summary>
        private bool ShouldBeIgnored(Guid streamId)
        {
            var ignoredStreams =
                _ignoredStreamsReader.Get().SingleOrDefault(stream => stream.ResponseId == streamId);
            return ignoredStreams != null;
        }

        /// <summary>
        /// Adds the channel id to the ignore list once; a repeated event finds the entry and skips
        /// the insert.
        /// </summary>
        private async Task HandleAsync(ChannelCreated @event)
        {
            var ignoredStreams =
                _ignoredStreamsReader.Get()
                    .SingleOrDefault(stream => stream.ResponseId == @event.AggregateId);
            if (ignoredStreams == null)
            {
                await _ignoredStreamsWriter.UpsertAsync(new ExperimentStreamIgnoreInfo(@event.AggregateId, 0))
                    .ConfigureAwait(false);
            }

            //we need this: in batchtransition we can already receive a "UnavailableEvent" for a subscription, that we have planned, but are not aware of yet !
            await CheckRemoveIgnoredStreamFromStreamInfoAsync(@event.AggregateId).ConfigureAwait(false);
        }

        /// <summary>
        /// Removes the ignore entry, so later notices for this id are recorded in the stream read
        /// model again.
        /// </summary>
        private async Task HandleAsync(ChannelUnavailable @event)
        {
            var ignoredStreams =
                _ignoredStreamsReader.Get()
                    .SingleOrDefault(stream => stream.ResponseId == @event.AggregateId);
            if (ignoredStreams != null)
            {
                await _ignoredStreamsWriter.DeleteAsync(ignoredStreams).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Deletes a stream entry that was recorded before the id was put on the ignore list; if
        /// none exists nothing happens.
        /// </summary>
        private async Task CheckRemoveIgnoredStreamFromStreamInfoAsync(Guid ignoredStreamId)
        {
            var experimentStream = _reader.Get()
                .SingleOrDefault(stream => stream.ResponseId == ignoredStreamId);
            if (experimentStream != null)
            {
                await _writer.DeleteAsync(experimentStream).ConfigureAwait(false);
            }
        }
    }
}
