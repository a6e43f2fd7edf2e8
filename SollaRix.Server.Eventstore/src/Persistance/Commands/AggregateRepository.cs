/*
 * Stores and loads aggregate event streams through an EventStore ClientAPI connection, with each
 * stream named by the aggregate type's GenerateTypeName string plus the id as 32 hex digits
 * without hyphens. Snapshots sit in a parallel stream with a "Snapshot-" prefix, and the default
 * load path starts from the newest snapshot and reads only the later events, backward. The other
 * load paths read the whole stream forward in pages of 100. Persist, copy, import and delete turn
 * events into EventData and append or delete with an expected version chosen per operation;
 * persist and delete return failures inside a PersistanceResult. The type resolver is passed to
 * the conversion helpers that turn stored records back into events and snapshots.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;
using EventStore.ClientAPI;
using EventStore.ClientAPI.Projections;
using EventStore.ClientAPI.SystemData;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace SollaRix.Server.Eventstore.Persistance.Commands
{
    /// <summary>
    /// Holds no state beyond the injected connection, logger and resolver; Dispose does nothing, so
    /// whoever supplied the connection keeps its lifetime.
    /// </summary>
    public class AggregateRepository : IAggregateRepository, IDisposable
    {
        private readonly IEventStoreConnection _connection;
        private readonly ILogger _logger;
        /// <summary>
        /// Passed unchanged to ConvertToIEvent and ConvertToISnapshot whenever a stored record is
        /// turned back into an object.
        /// </summary>
        private readonly IDictionary<string, Type> _typeResolver;

        public AggregateRepository(ILogger<AggregateRepository> logger,
            IEventStoreConnection connection, IDictionary<string, Type> typeResolver)
        {
            _logger = logger;
            _connection = connection;
            _typeResolver = typeResolver;
        }

        /// <summary>
        /// Goes through the snapshot path, so when a snapshot exists the list starts with it and
        /// holds only the events written after it.
        /// </summary>
        public Task<IList<IAggregateEvent>> GetEventsAsync<T>(Guid id) where T : AggregateBase
        {
            return GetEventsAsync(typeof(T), id);
        }


        /// <summary>
        /// Ignores snapshots and keeps only events numbered at most versionNumber, giving the
        /// history up to that version; for example, versionNumber 4 returns events 0 to 4.
        /// </summary>
        public async Task<IList<IAggregateEvent>> GetEventsAsync<T>(Guid id, long versionNumber) where T : AggregateBase
        {
            var type = typeof(T);
            var streamName = $"{type.GenerateTypeName()}-{id:N}";

            var events = new List<IAggregateEvent>();
            events.AddRange(await ReadForwardAsync(streamName, versionNumber).ConfigureAwait(false));
            return events;
        }

        public Task<IList<IAggregateEvent>> GetEventsAsync(Type type, Guid id)
        {
            return GetEventsFromSnapshotAsync(type, id);
        }

        public Task<IList<IAggregateEvent>> GetAllEventsAsync<T>(Guid id) where T : AggregateBase
        {
            return GetAllEventsAsync(typeof(T), id);
        }

        /// <summary>
        /// Ignores any snapshot and returns every event from number 0 onward.
        /// </summary>
        public async Task<IList<IAggregateEvent>> GetAllEventsAsync(Type type, Guid id)
        {
            var streamName = $"{type.GenerateTypeName()}-{id:N}";

            var events = new List<IAggregateEvent>();
            events.AddRange(await ReadForwardAsync(streamName).ConfigureAwait(false));
            return events;
        }

        /// <summary>
        /// Reads only the newest record of the snapshot stream. On success the result is that
        /// snapshot followed by the events numbered above its RestartWithVersionNumber, in
        /// ascending order. With no snapshot stream the whole event stream is read forward instead.
        /// </summary>
        public async Task<IList<IAggregateEvent>> GetEventsFromSnapshotAsync(Type type, Guid id)
        {
            var streamName = $"{type.GenerateTypeName()}-{id:N}";

            var events = new List<IAggregateEvent>();

            var snapShotStreamName = $"Snapshot-{type.GenerateTypeName()}-{id:N}";
            var lastinSnapStreamResult = await _connection
                .ReadStreamEventsBackwardAsync(snapShotStreamName, StreamPosition.End, 1, false).ConfigureAwait(false);

            switch (lastinSnapStreamResult.Status)
            {
                case SliceReadStatus.Success:
                    var snapShot = lastinSnapStreamResult.Events.Select(item => item.ConvertToISnapshot(_typeResolver)).First();
                    // The snapshot goes ahead of the events recorded after it.
                    events.Add(snapShot);

                    // NumberOfEventsBeforeSnapshot serves as the page size of the backward read,
                    // which stops once it passes RestartWithVersionNumber.
                    var snapShotEvents = await ReadBackwardAndReverseAsync(streamName, snapShot.RestartWithVersionNumber,
                        snapShot.NumberOfEventsBeforeSnapshot).ConfigureAwait(false);
                    events.AddRange(snapShotEvents);

                    break;
                case SliceReadStatus.StreamNotFound:
                    events.AddRange(await ReadForwardAsync(streamName).ConfigureAwait(false));
                    break;
                // A deleted snapshot stream counts as an error, not as a missing one, and the
                // event stream is not read.
                case SliceReadStatus.StreamDeleted:
                    throw new ArgumentException("Stream deleted.");
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return events;
        }

        /// <summary>
        /// Deletes only the event stream, and only if it currently ends at
        /// writeModel.VersionNumber; the snapshot stream is left alone. NextVersionNumber receives
        /// the commit position of the delete in the global log, not a stream event number. Errors
        /// are returned in the result instead of thrown.
        /// </summary>
        public async Task<PersistanceResult> DeleteAsync<T>(T writeModel) where T : AggregateBase
        {
            var result = new PersistanceResult();

            var streamName = $"{writeModel.GetType().GenerateTypeName()}-{writeModel.Id:N}";

            try
            {
                var deleteResult =
                    await _connection.DeleteStreamAsync(streamName, writeModel.VersionNumber).ConfigureAwait(false);
                _logger.LogTrace("Deleted {@Aggregate} with Response {Respose}", writeModel, deleteResult);
                result.NextVersionNumber = deleteResult.LogPosition.CommitPosition;
            }
            catch (Exception ex)
            {
                // Wrong-version failures become a ConcurrencyException that keeps the message and
                // inner exception; any other exception is stored unchanged.
                result.AddException(ex is EventStore.ClientAPI.Exceptions.WrongExpectedVersionException wrongVersionException ? new ConcurrencyException(wrongVersionException.Message, wrongVersionException.InnerException) : ex);
            }

            return result;
        }

        /// <summary>
        /// Rewrites the given events in place to belong to destinationId and appends them with
        /// ExpectedVersion.Any, so they land after whatever the destination already holds. A null
        /// list gives a result holding a NullReferenceException rather than a throw.
        /// </summary>
        public async Task<PersistanceResult> CopyAsync<T>(IList<IAggregateEvent> events, Guid destinationId,
            IDictionary<Type, Func<IAggregateEvent, IAggregateEvent>> converters) where T : AggregateBase
        {
            if (events == null)
            {
                var pr = new PersistanceResult();
                pr.AddException(new NullReferenceException($"{nameof(events)} is NULL"));
                return pr;
            }

            var streamName = $"{typeof(T).GenerateTypeName()}-{destinationId:N}";

            var result = new PersistanceResult();

            #region versioning

            // Rises only for events that are actually written, so a dropped event shares its
            // number with the next one; with events A, B (converted to NullEvent) and C, A gets 0,
            // while both B and C get 1.
            long version = 0;

            // Taken before the loop rewrites identities, so it is the source aggregate's id; it is
            // used only in the debug log.
            var aggregateId = events.FirstOrDefault()?.AggregateId ?? Guid.Empty;

            #endregion

            #region events

            var eventList = new List<EventData>();

            foreach (var @event in events)
            {
                // Overwrites identity, id, creation time and version on the caller's own objects
                // before any converter runs, so converters see the new values.
                @event.Identification = new AggregateIdentification(destinationId, @event.Identification.TypeName);
                @event.EventId = Guid.NewGuid();
                @event.Created = DateTimeOffset.Now;
                @event.VersionNumber = version;

                // A converter registered for the concrete type may replace the event; if it
                // returns a NullEvent, the event is left out of the copy.
                var useEvent = converters.TryGetValue(@event.GetType(), out var converter)
                    ? converter(@event)
                    : @event;

                //if after conversion we have a concrete type. Map
                if (useEvent is not NullEvent)
                {
                    // Converters keyed by interfaces of the event that extend IAggregateEvent run
                    // next, each on the original event rather than the previous result. The last
                    // match in GetInterfaces order therefore replaces the concrete-type result.
                    foreach (var i in @event.GetType().GetInterfaces().Where(item =>
                                 item.IsInterface &&
                                 typeof(IAggregateEvent).IsAssignableFrom(item)))
                    {
                        useEvent = converters.TryGetValue(i, out converter)
                            ? converter(@event)
                            : useEvent;
                    }

                    // The stored event type is the full CLR name of the converted event, and the
                    // data is flagged as JSON.
                    eventList.Add(new EventData(useEvent.EventId, useEvent.GetType().FullName, true,
                        useEvent.ConvertEventToBytes(), null));
                    version++;
                    _logger.LogDebug("Persisted {EventType} of {Aggregate} ({ID}) with NextExpectedVersion {Version}",
                        @event.GetType().Name, typeof(T).GenerateTypeName(), aggregateId, version);
                }
            }

            #endregion

            // All collected events go in a single append call.
            var writeResult = await _connection.AppendToStreamAsync(streamName, ExpectedVersion.Any, eventList)
                .ConfigureAwait(false);

            // Taken from the store's reply, not from the local counter.
            result.NextVersionNumber = writeResult.NextExpectedVersion;


            return result;
        }

        /// <summary>
        /// Reads the entire source stream forward and hands it to the list overload; the source
        /// stream is not changed.
        /// </summary>
        public async Task<PersistanceResult> CopyAsync<T>(Guid sourceId, Guid destinationId,
            IDictionary<Type, Func<IAggregateEvent, IAggregateEvent>> converters) where T : AggregateBase
        {
            var streamName = $"{typeof(T).GenerateTypeName()}-{sourceId:N}";

            var events = await ReadForwardAsync(streamName).ConfigureAwait(false);

            return await this.CopyAsync<T>(events, destinationId, converters).ConfigureAwait(false);
        }

        /// <summary>
        /// Appends with ExpectedVersion.NoStream, so the import is rejected if the destination
        /// stream already exists. Each event is moved to id and given a new EventId, while its
        /// version number is kept. Failures come back as a faulted task, not in a
        /// PersistanceResult.
        /// </summary>
        public Task ImportEventsAsync(Guid id, IList<IAggregateEvent> aggregateEvents, Type type)
        {
            if (!typeof(AggregateBase).IsAssignableFrom(type))
            {
                throw new ArgumentException("Type is not or not derived from AggregateBase", nameof(type));
            }

            var streamName = $"{type.GenerateTypeName()}-{id:N}";
            // ToList makes the mutation of every event happen now, before the append starts.
            var eventList = aggregateEvents.Select(item =>
            {
                item.Identification = new AggregateIdentification(id, item.Identification.TypeName);
                item.EventId = Guid.NewGuid();
                return new EventData(item.EventId, item.GetType().FullName, true, item.ConvertEventToBytes(), null);
            }).ToList();
            return _connection.AppendToStreamAsync(streamName, ExpectedVersion.NoStream, eventList);
        }

        /// <summary>
        /// True only when reading the newest event succeeds; a missing or deleted stream, or a read
        /// exception (which is logged), gives false.
        /// </summary>
        public async Task<bool> ExistsAsync<T>(Guid id) where T : AggregateBase
        {
            var type = typeof(T);
            var streamName = $"{type.GenerateTypeName()}-{id:N}";

            var result = false;

            try
            {
                var lastVersion = await _connection.ReadStreamEventsBackwardAsync(streamName, StreamPosition.End, 1, false)
                    .ConfigureAwait(false);

                if (lastVersion != null)
                {
                    result = lastVersion.Status == SliceReadStatus.Success;
                }
            }
            catch (Exception exc)
            {
                _logger.LogError(exc, "Exception reading from EventStore");
            }

            return result;
        }

        public Task<long> LastVersionNumberAsync<T>(Guid id) where T : AggregateBase
        {
            return LastVersionNumberAsync(typeof(T), id);
        }

        /// <summary>
        /// Returns the number of the newest event, or 0 when the stream is missing, deleted or
        /// unreadable, so a stream holding only event 0 also gives 0.
        /// </summary>
        public async Task<long> LastVersionNumberAsync(Type type, Guid id)
        {
            var streamName = $"{type.GenerateTypeName()}-{id:N}";

            long result = 0;

            try
            {
                var lastVersion = await _connection.ReadStreamEventsBackwardAsync(streamName, StreamPosition.End, 1, false)
                    .ConfigureAwait(false);

                if (lastVersion != null && lastVersion.Status == SliceReadStatus.Success)
                {
                    result = lastVersion.LastEventNumber;
                }
            }
            catch (Exception exc)
            {
                _logger.LogError(exc, "Exception reading from EventStore");
            }

            return result;
        }

        /// <summary>
        /// Writes aggregate.Snapshot, stamped with the aggregate's identity, a new EventId and the
        /// aggregate's VersionNumber as RestartWithVersionNumber, which the snapshot load path uses
        /// to skip older events. Snapshot must not be null.
        /// </summary>
        public async Task TakeSnapshotAsync<T>(T aggregate) where T : AggregateBase
        {
            var snapshotStreamName = $"Snapshot-{aggregate.GetType().GenerateTypeName()}-{aggregate.Id:N}";

            _logger.LogTrace("Trying to persist Snapshot :{Name}", snapshotStreamName);


            // This one-event read serves only to get the Status and LastEventNumber that decide
            // how to append.
            var snapShotResult = await _connection
                .ReadStreamEventsBackwardAsync(snapshotStreamName, 0, 1, false).ConfigureAwait(false);

            //	snapshot is for this aggregate therefore we know both the Id and its type
            (aggregate.Snapshot!).Identification =
                new AggregateIdentification(aggregate.Id, aggregate.GetType().GenerateTypeName());

            (aggregate.Snapshot!).EventId = Guid.NewGuid();

            //	supplying the EventStore version no here to restart with
            aggregate.Snapshot.RestartWithVersionNumber = aggregate.VersionNumber;

            if (snapShotResult.Status == SliceReadStatus.Success)
            {
                // On an existing stream the snapshot takes the next slot; for example,
                // LastEventNumber 3 gives VersionNumber 4.
                aggregate.Snapshot.VersionNumber = snapShotResult.LastEventNumber + 1;
            }

            var eventList = new List<EventData>();

            //	adding each event to the list to be persisted
            eventList.Add(new EventData(aggregate.Snapshot!.EventId, aggregate.Snapshot!.GetType().FullName!, true,
                aggregate.Snapshot!.ConvertSnapShotToBytes(), null));

            //	appending events to the stream
            switch (snapShotResult.Status)
            {
                case SliceReadStatus.Success:
                    _logger.LogTrace("Just appending to existing stream");
                    await _connection
                        .AppendToStreamAsync(snapshotStreamName, ExpectedVersion.Any, eventList)
                        .ConfigureAwait(false);
                    break;
                // The first snapshot creates the stream and then sets its metadata to MaxCount 1,
                // so the store keeps only the newest snapshot; later snapshots simply append.
                case SliceReadStatus.StreamNotFound:
                    _logger.LogTrace("Creating new Stream");
                    await _connection
                        .AppendToStreamAsync(snapshotStreamName, ExpectedVersion.NoStream, eventList)
                        .ConfigureAwait(false);

                    //https://developers.eventstore.com/server/v20.10/streams.html#limiting-metadata-maxcount
                    //	setting meta data if not existing
                    _logger.LogTrace("Setting Metadata MaxCount = 1");

                    // The metastream version read here becomes the expected version, so the
                    // metadata write fails if the metadata changed in between.
                    var result = await _connection.GetStreamMetadataAsync(snapshotStreamName).ConfigureAwait(false);

                    await _connection
                        .SetStreamMetadataAsync(snapshotStreamName, result.MetastreamVersion,
                            StreamMetadata.Build().SetMaxCount(1).Build())
                        .ConfigureAwait(false);

                    break;
                case SliceReadStatus.StreamDeleted:
                    _logger.LogError("Can not write to Deleted Stream");
                    throw new ArgumentException("Stream deleted");
                default:
                    throw new ArgumentOutOfRangeException();
            }

            _logger.LogTrace("Snapshot taken {Name} with EventstreamVersionNumber {VersionNumber}", snapshotStreamName,
                aggregate.Snapshot!.RestartWithVersionNumber);
        }

        /// <summary>
        /// Appends all pending events in one write. The expected version comes from the
        /// lowest-numbered event: a negative number means the stream must not exist yet, and
        /// otherwise the stream must currently end at that number. For example, first event 5
        /// succeeds only if event 5 is the last one stored. IgnoreConcurrency on that event skips
        /// the check.
        /// </summary>
        public async Task<PersistanceResult> PersistAsync(AggregateBase aggregate, Type type)
        {
            var result = new PersistanceResult();

            var streamName = $"{type.GenerateTypeName()}-{aggregate.Id:N}";

            // Warning for aggregates tracing with the same version
            if (aggregate.Events.Count > 1 &&
                aggregate.Events.GroupBy(j => j.VersionNumber).Any(j => j.Count() > 1))
            {
                // Duplicate numbers only produce a warning, and the write still goes ahead.
                _logger.LogWarning(
                    "Please dont use the same version for multiple events in an aggregate. {@Events}",
                    aggregate.Events.Select(i => $"{i.GetType().Name} V: {i.VersionNumber}").ToArray());
            }

            var orderedEvents = aggregate.Events.OrderBy(item => item.VersionNumber).ToList();

            // With no pending events, First() throws here, before the try block, so the exception
            // reaches the caller instead of the result.
            var firstEvent = orderedEvents.First();

            var eventList = orderedEvents.Select(i =>
                new EventData(i.EventId, i.GetType().FullName!, true, i.ConvertEventToBytes(), null)).ToList();

            try
            {
                var expectVersion = firstEvent.VersionNumber < 0 ? ExpectedVersion.NoStream : firstEvent.VersionNumber;

                var writeResult = await _connection
                    .AppendToStreamAsync(streamName, firstEvent.IgnoreConcurrency ? ExpectedVersion.Any : expectVersion,
                        eventList)
                    .ConfigureAwait(false);

                // PersistedEvents is filled only after the append has succeeded.
                orderedEvents.ForEach(i => { result.PersistedEvents.Add(i); });
                result.NextVersionNumber = writeResult.NextExpectedVersion;
            }
            catch (EventStore.ClientAPI.Exceptions.WrongExpectedVersionException wrongExpectionVersion)
            {
                result.AddException(new ConcurrencyException(
                    $"{wrongExpectionVersion.Message} - Could not append {firstEvent.GetType().Name}.",
                    wrongExpectionVersion.InnerException));
            }
            catch (Exception ex)
            {
                result.AddException(ex);
            }

            return result;
        }

        public Task<PersistanceResult> PersistAsync<T>(T aggregate) where T : AggregateBase
        {
            return PersistAsync(aggregate, aggregate.GetType());
        }

        public void Dispose()
        {
            // empty
        }

        /// <summary>
        /// Pages through the whole stream in slices of 100 from event 0, following NextEventNumber
        /// until the store reports the end.
        /// </summary>
        private async Task<IList<IAggregateEvent>> ReadForwardAsync(string streamName)
        {
            var events = new List<IAggregateEvent>();

            StreamEventsSlice currentSlice;
            var nextSliceStart = StreamPosition.Start; // 0 is the begining of the stream.

            do
            {
                var currentResult = await _connection
                    .ReadStreamEventsForwardAsync(streamName, nextSliceStart, 100, false)
                    .ConfigureAwait(false);

                events.AddRange(currentResult.Events.Select(item => item.ConvertToIEvent(_typeResolver)));
                currentSlice = currentResult;

                nextSliceStart = currentSlice.NextEventNumber;
            } while (!currentSlice.IsEndOfStream);

            return events;
        }

        /// <summary>
        /// Reads backward from the end in pages of numberOfEventsToLoad, keeps events numbered
        /// above eventId, and stops at the stream start or when the next page would begin at or
        /// below eventId. For example, with events 0 to 9, eventId 6 and page size 2, it reads 9
        /// and 8, then 7 and 6, keeps 9, 8 and 7, stops at next start 5, and returns 7, 8, 9.
        /// </summary>
        private async Task<IList<IAggregateEvent>> ReadBackwardAndReverseAsync(string streamName, long eventId,
            int numberOfEventsToLoad)
        {
            var events = new List<IAggregateEvent>();

            StreamEventsSlice currentSlice;
            var nextSliceStart = StreamPosition.End; // -1 is the end of the stream.

            do
            {
                var currentResult = await _connection
                    .ReadStreamEventsBackwardAsync(streamName, nextSliceStart, numberOfEventsToLoad, false)
                    .ConfigureAwait(false);

                events.AddRange(currentResult.Events.Where(item => item.Event.EventNumber > eventId)
                    .Select(item => item.ConvertToIEvent(_typeResolver)));

                currentSlice = currentResult;

                nextSliceStart = currentSlice.NextEventNumber;
            } while (!currentSlice.IsEndOfStream && nextSliceStart > eventId);

            // The backward read gathered the events newest first, so reversing restores ascending
            // order.
            events.Reverse();

            return events;
        }

        /// <summary>
        /// Pages forward like the full read but drops events above versionNumber and stops once the
        /// next page starts beyond it. For example, versionNumber 150 reads 0 to 99 and then 100 to
        /// 199, keeps 0 to 150, and stops at next start 200.
        /// </summary>
        private async Task<IList<IAggregateEvent>> ReadForwardAsync(string streamName, long versionNumber)
        {
            var events = new List<IAggregateEvent>();

            StreamEventsSlice currentSlice;
            var nextSliceStart = StreamPosition.Start; // 0 is the begining of the stream.

            do
            {
                var currentResult = await _connection
                    .ReadStreamEventsForwardAsync(streamName, nextSliceStart, 100, false)
                    .ConfigureAwait(false);

                events.AddRange(currentResult.Events.Where(item => item.OriginalEventNumber <= versionNumber)
                    .Select(item => item.ConvertToIEvent(_typeResolver)));

                currentSlice = currentResult;

                nextSliceStart = currentSlice.NextEventNumber;
            } while (!currentSlice.IsEndOfStream && nextSliceStart <= versionNumber);

            return events;
        }
    }
}
