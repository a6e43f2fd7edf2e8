/*
 * Stores and reads events in EventStore, one stream per Guid, named "stream-" plus the Guid in N
 * format (32 hex digits, no hyphens). Every method builds that name the same way, so all of them
 * address the same stream for a given id. Writes append without a version check, reads probe the
 * newest event or fetch event 0, and metadata changes cap the stream's length. Failures are
 * handled differently per method: collected in a result, logged and turned into false or null, or
 * left to the caller.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Streams;
using SollaRix.Server.Contract.Infrastructure.Streams.Events;
using SollaRix.Server.Eventstore;
using EventStore.ClientAPI;
using EventStore.ClientAPI.Exceptions;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Eventstore.Persistance.Commands;

public class StreamRepository : IStreamRepository
{
    private readonly IEventStoreConnection _connection;
    private readonly ILogger<StreamRepository> _logger;

    public StreamRepository(IEventStoreConnection connection, ILogger<StreamRepository> logger)
    {
        _connection = connection;
        _logger = logger;
    }

    public async Task<PersistanceResult> PersistAsync<T>(T @event) where T : StreamBase
    {
        PersistanceResult persistanceResult = new PersistanceResult();
        string streamId = $"stream-{@event.StreamId:N}";
       
        // Each call writes exactly one event, with the runtime type's full name as the event type
        // and the data flagged as JSON.
        List<EventData> eventsToPersist = new List<EventData> { new(@event.EventId, @event.GetType().FullName, true, @event.ConvertEventToBytes(), null)};
        
        try
        {
            // ExpectedVersion.Any appends without an optimistic concurrency check;
            // NextExpectedVersion is handed back so the caller learns the stream's new latest
            // version.
            WriteResult writeResult = await _connection.AppendToStreamAsync(streamId, ExpectedVersion.Any,
                eventsToPersist).ConfigureAwait(false);
            persistanceResult.NextVersionNumber = writeResult.NextExpectedVersion;
        }
        catch (Exception e)
        {
            // Errors are not thrown but added to the result, and a version conflict is rewrapped
            // as this program's ConcurrencyException, keeping the message and inner exception.
            persistanceResult.AddException(e is WrongExpectedVersionException ex
                ? new ConcurrencyException(ex.Message, ex.InnerException)
                : e);
        }

        return persistanceResult;
    }

    public async Task<bool> ExistsAsync(Guid streamId)
    {
        string name = $"stream-{streamId:N}";
        bool result = false;

        try
        {
            // Reading a single event backward from the end is enough to tell whether the stream
            // has content. Only Success counts, so a missing stream and any read exception both
            // give false.
            var eventsSlice = await _connection.ReadStreamEventsBackwardAsync(name, StreamPosition.End, 1, false).ConfigureAwait(false);
            if (eventsSlice != null)
            {
                result = (eventsSlice.Status == SliceReadStatus.Success);
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Exception reading from EventStore");
        }
        
        return result;
    }
    
    public async Task SetLimitAsync(Guid streamId, long maxRecords)
    {
        string streamName = $"stream-{streamId:N}";

        var eventClassTypeMetaData = await _connection.GetStreamMetadataAsync(streamName).ConfigureAwait(false);
        // Copying the current metadata keeps its other settings, so only the max count changes
        // when it is written back.
        var streamConfiguration = eventClassTypeMetaData.StreamMetadata.Copy();
            
        await _connection.SetStreamMetadataAsync(streamName, ExpectedVersion.Any, streamConfiguration.SetMaxCount(maxRecords)).ConfigureAwait(false);
    }

    public async Task<T?> GetFirstRecordAsync<T> (Guid streamId) where T : StreamBase
    {
        string name = $"stream-{streamId:N}";
            
        // Event number 0 is the stream's first event; any non-Success status, such as a missing
        // stream, gives null.
        var resolvedEvent = await _connection.ReadEventAsync(name, 0, false).ConfigureAwait(false);
        if (resolvedEvent.Status == EventReadStatus.Success)
        {
            try
            {
                // Conversion failures are logged and turned into null, while errors from the read
                // above are not caught.
                return resolvedEvent.Event?.ConvertToMeasurementBase<T>();
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error Getting Header from Stream. StreamId: {MeasurementId}", streamId);
                return null;
            }
        }

        return null;
    }

    public Task DeleteAsync(Guid streamId)
    {
        string streamName = $"stream-{streamId:N}";
        return _connection.DeleteStreamAsync(streamName, ExpectedVersion.Any);
    }
}
