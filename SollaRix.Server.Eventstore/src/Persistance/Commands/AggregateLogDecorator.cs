/*
 * Wraps another aggregate repository and forwards every call to it unchanged, timing most
 * operations with a Stopwatch and writing one structured trace-level log entry per call. Entries
 * record the operation kind, the aggregate type name, ids, the elapsed milliseconds and, where
 * there is one, the number or names of the events involved. Persist entries also carry links into
 * the event store's web UI, built from the server and HTTP port in the settings. ExistsAsync and
 * LastVersionNumberAsync are passed through without timing or logging. A log entry is written only
 * after the inner call completes, so an exception from the inner repository propagates and leaves
 * no entry.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Settings;

namespace SollaRix.Server.Eventstore.Persistance.Commands
{
    public class AggregateLogDecorator:IAggregateRepository
    {
        /// <summary>
        /// The repository that does the real work. Every result returned here comes from it, and it
        /// is disposed along with this wrapper.
        /// </summary>
        private readonly IAggregateRepository _inner;
        
        private readonly ILogger<AggregateLogDecorator> _logger;
        /// <summary>
        /// Used only to build the web UI links in the persist log entries.
        /// </summary>
        private readonly EventstoreSettings _settings;

        public AggregateLogDecorator(ILogger<AggregateLogDecorator> logger, EventstoreSettings settings, IAggregateRepository inner)
        {
            _logger = logger;
            _settings = settings;
            _inner = inner;
        }

        /// <summary>
        /// Disposal goes straight to the inner repository, which this wrapper therefore treats as
        /// owned.
        /// </summary>
        public void Dispose()
        {
            _inner.Dispose();
        }

        public async Task<IList<IAggregateEvent>> GetEventsAsync<T>(Guid id) where T : AggregateBase
        {
            // Each timed method follows the same pattern: start a stopwatch, await the inner call,
            // stop the clock, then log, so the duration covers only the inner operation.
            var sw = new Stopwatch();
            sw.Start();
            var type = typeof(T);
            // ConfigureAwait(false) avoids resuming on a captured synchronization context. The
            // same holds for every awaited inner call in this class.
            var result = await _inner.GetEventsAsync<T>(id).ConfigureAwait(false);
            sw.Stop();
            // The message uses named placeholders so structured logging providers can store
            // Operation, Type, Id, Duration and Count as separate fields. Count is the number of
            // events the inner repository returned.
            _logger.LogTrace("Operation:{Operation}, Type:{Type}, Id:{Id}, Duration: {Duration} ms, #Events:{Count}",
                "Query", type.GenerateTypeName(), id, sw.ElapsedMilliseconds, result.Count);
            return result;
            
        }

        public async Task<IList<IAggregateEvent>> GetEventsAsync<T>(Guid id, long versionNumber) where T : AggregateBase
        {
            var sw = new Stopwatch();
            sw.Start();
            var type = typeof(T);
            var result = await _inner.GetEventsAsync<T>(id, versionNumber).ConfigureAwait(false);
            sw.Stop();
            _logger.LogTrace(
                "Operation:{Operation},  Type:{Type}, Id:{Id}, VersionNumber:{VersionNumber}, Duration: {Duration}ms, #Events:{Count}",
                "Query", type.GenerateTypeName(), id, versionNumber, sw.ElapsedMilliseconds, result.Count);
            return result;
        }

        public async Task<IList<IAggregateEvent>> GetEventsAsync(Type type, Guid id)
        {
            var sw = new Stopwatch();
            sw.Start();
            var result = await _inner.GetEventsAsync(type, id).ConfigureAwait(false);
            sw.Stop();
            _logger.LogTrace("Operation:{Operation}, Type:{Type}, Id:{Id}, Duration: {Duration}ms, #Events:{Count}",
                "Query", type.GenerateTypeName(), id, sw.ElapsedMilliseconds, result.Count);
            return result;
        }

        public async Task<IList<IAggregateEvent>> GetAllEventsAsync<T>(Guid id) where T : AggregateBase
        {
            var sw = new Stopwatch();
            sw.Start();
            var type = typeof(T);
            var result = await _inner.GetAllEventsAsync<T>(id).ConfigureAwait(false);
            sw.Stop();
            _logger.LogTrace("Operation:{Operation}, Type:{Type}, Id:{Id}, Duration: {Duration}ms, #Events:{Count}","Query", type.GenerateTypeName(),id, sw.ElapsedMilliseconds,result.Count);
            return result;

        }
        public async Task<IList<IAggregateEvent>> GetAllEventsAsync(Type type, Guid id)
        {
            var sw = new Stopwatch();
            sw.Start();
            
            var result = await _inner.GetAllEventsAsync(type,id).ConfigureAwait(false);
            sw.Stop();
            _logger.LogTrace("Operation:{Operation}, Type:{Type}, Id:{Id}, Duration: {Duration}ms, #Events:{Count}",
                "Query", type.GenerateTypeName(), id, sw.ElapsedMilliseconds, result.Count);
            return result;

        }
        public async Task<PersistanceResult> PersistAsync<T>(T aggregate) where T:AggregateBase
        {
            var sw = new Stopwatch();
            sw.Start();
            // Unlike the query and delete methods, this uses the aggregate's runtime type, so a
            // derived aggregate is logged under its own type name rather than under T.
            var type = aggregate.GetType();
            var result = await _inner.PersistAsync(aggregate).ConfigureAwait(false);
            sw.Stop();
            // EventNames pairs each event's type name with its VersionNumber, for example
            // "SomeEvent-5". EventLinks point at the stream "{TypeName}-{Id:N}", with the id as 32
            // hex digits and no hyphens, followed by the event's VersionNumber. These values are
            // read after the inner persist has finished.
            _logger.LogTrace(
                "Operation:{Operation}, Type:{Type}, Id:{Id}, Duration: {Duration}ms, #Events:{Count}, EventNames:{EventNames}, EventLinks:{EventLinks}",
                "Persist", type.GenerateTypeName(),
                aggregate.Id, sw.ElapsedMilliseconds, aggregate.Events.Count,
                aggregate.Events.Select(item=>$"{item.GetType().GenerateTypeName()}-{item.VersionNumber}"),
                aggregate.Events.Select(item=> new Uri($"http://{_settings.Server}:{_settings.HttpPort}/web/index.html#/streams/{type.GenerateTypeName()}-{aggregate.Id:N}/{item.VersionNumber}")));
            return result;
        }

        public async Task<PersistanceResult> PersistAsync(AggregateBase aggregate, Type type)
        {
            var sw = new Stopwatch();
            sw.Start();
            
            var result = await _inner.PersistAsync(aggregate, type).ConfigureAwait(false);
            sw.Stop();
            // Same entry as the generic overload, except that the stream name in the links comes
            // from the explicit type argument rather than from the aggregate's runtime type.
            _logger.LogTrace(
                "Operation:{Operation}, Type:{Type}, Id:{Id}, Duration: {Duration}ms, #Events:{Count}, EventNames:{EventNames}, EventLinks:{EventLinks}",
                "Persist", type.GenerateTypeName(),
                aggregate.Id, sw.ElapsedMilliseconds, aggregate.Events.Count,
                aggregate.Events.Select(item=>$"{item.GetType().GenerateTypeName()}-{item.VersionNumber}"),
                aggregate.Events.Select(item=> new Uri($"http://{_settings.Server}:{_settings.HttpPort}/web/index.html#/streams/{type.GenerateTypeName()}-{aggregate.Id:N}/{item.VersionNumber}")));
            return result;
        }

        public async Task<PersistanceResult> DeleteAsync<T>(T response) where T : AggregateBase
        {
            var sw = new Stopwatch();
            sw.Start();
            // Logged under typeof(T), the compile-time type, not the runtime type of the aggregate
            // being deleted.
            var type = typeof(T);
            var result = await _inner.DeleteAsync(response).ConfigureAwait(false);
            sw.Stop();
            _logger.LogTrace("Operation:{Operation}, Type:{Type}, Id:{Id}, Duration: {Duration}ms",
                "Delete", type.GenerateTypeName(), response.Id, sw.ElapsedMilliseconds);
            return result;
        }

        public async Task<PersistanceResult> CopyAsync<T>(Guid sourceId, Guid destinationId, IDictionary<Type, Func<IAggregateEvent, IAggregateEvent>> converters) where T : AggregateBase
        {
            var sw = new Stopwatch();
            sw.Start();
            var type = typeof(T);
            var result = await _inner.CopyAsync<T>(sourceId, destinationId,converters).ConfigureAwait(false);
            sw.Stop();
            // The source id fills the placeholder named Id, so structured logs store it under the
            // key "Id" even though the message text says SourceId.
            _logger.LogTrace(
                "Operation:{Operation}, Type:{Type}, SourceId:{Id}, DestinationId:{DestinationId}, Duration: {Duration}ms",
                "Copy", type.GenerateTypeName(), sourceId,
                destinationId, sw.ElapsedMilliseconds);
            return result;
        }

        public async Task<PersistanceResult> CopyAsync<T>(IList<IAggregateEvent> events, Guid destinationId, IDictionary<Type, Func<IAggregateEvent, IAggregateEvent>> converters) where T : AggregateBase
        {
            var sw = new Stopwatch();
            sw.Start();
            var type = typeof(T);
            var result = await _inner.CopyAsync<T>(events, destinationId, converters).ConfigureAwait(false);
            sw.Stop();
            // This overload has no source id, so the entry lists the type names of the supplied
            // events instead.
            _logger.LogTrace(
                "Operation:{Operation}, Type:{Type}, EventNames:{EventNames}, DestinationId:{DestinationId}, Duration: {Duration}ms",
                "Copy", type.GenerateTypeName(),
                events.Select(item => item.GetType().GenerateTypeName()), destinationId,
                sw.ElapsedMilliseconds);
            return result;
        }

        public async Task ImportEventsAsync(Guid id, IList<IAggregateEvent> aggregateEvents, Type type)
        {
            var sw = new Stopwatch();
            sw.Start();
            // Import returns no result, so the entry logs the target id and the names of the
            // imported events.
            await _inner.ImportEventsAsync(id, aggregateEvents, type).ConfigureAwait(false);
            sw.Stop();
            _logger.LogTrace(
                "Operation:{Operation}, Type:{Type}, Id:{Id}, EventNames:{EventNames},  Duration: {Duration}ms",
                "Import",
                type.GenerateTypeName(), id, aggregateEvents.Select(item => item.GetType().GenerateTypeName()),
                sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Forwarded directly without timing or a log entry, as are both LastVersionNumberAsync
        /// overloads below.
        /// </summary>
        public Task<bool> ExistsAsync<T>(Guid id) where T : AggregateBase
        {
            return _inner.ExistsAsync<T>(id);
        }

        public Task<long> LastVersionNumberAsync<T>(Guid id) where T : AggregateBase
        {
            return _inner.LastVersionNumberAsync<T>(id);
        }

        public Task<long> LastVersionNumberAsync(Type type, Guid id)
        {
            return _inner.LastVersionNumberAsync(type, id);
        }

        public async Task TakeSnapshotAsync<T>(T aggregate) where T : AggregateBase
        {
            var sw = new Stopwatch();
            sw.Start();
            // As with persist, the snapshot is logged under the aggregate's runtime type.
            var type = aggregate.GetType();
            await _inner.TakeSnapshotAsync(aggregate).ConfigureAwait(false);
            sw.Stop();
            _logger.LogTrace("Operation:{Operation}, Type:{Type}, Id:{Id},  Duration: {Duration}ms",
                "Snapshot", type.GenerateTypeName(), aggregate.Id, sw.ElapsedMilliseconds);
        }
    }
}
