/*
 * Converts between event-store records and domain objects: one direction turns a stored event's
 * UTF-8 JSON payload into an aggregate event, snapshot or plain typed object, and the other turns
 * events and snapshots into UTF-8 JSON bytes. Aggregate events and snapshots pick their CLR type
 * through a caller-supplied map keyed by the stored event-type name. Both directions use the
 * shared serializer settings, so type information written on save can be read back on load.
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Infrastructure.Commands;
using Newtonsoft.Json;
using System.Text;
using EventStore.ClientAPI;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Streams.Events;

namespace SollaRix.Server.Eventstore
{
    public static class Extentions
    {
        /// <summary>
        /// Shared by serialize and deserialize. With TypeNameHandling.Auto, Json.NET writes a
        /// "$type" entry wherever the runtime type differs from the declared one, and reads it
        /// back, so polymorphic members survive a round trip.
        /// </summary>
        private static readonly JsonSerializerSettings _settings=new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto
        };

        public static IAggregateEvent ConvertToIEvent(this ResolvedEvent resolvedEvent,  IDictionary<string,Type> typeResolver)
        {
            // The indexer throws KeyNotFoundException when the stored event-type name is not
            // registered in the map, so every persisted event type must have an entry.
            var type = typeResolver[resolvedEvent.Event.EventType];
            
            var data = (IAggregateEvent)JsonConvert.DeserializeObject(Encoding.UTF8.GetString(resolvedEvent.Event.Data), type, _settings);
            if (data == null)
            {
                return null;
            }

            // The position of the event within its stream always overrides any version carried in
            // the JSON. For example, the fourth event in a stream gets VersionNumber 3 whatever
            // the payload held.
            data.VersionNumber = resolvedEvent.Event.EventNumber;
            return data;
        }

        public static ISnapshot ConvertToISnapshot(this ResolvedEvent resolvedEvent, IDictionary<string, Type> typeResolver)
        {
            var jsonData = Encoding.UTF8.GetString(resolvedEvent.Event.Data);
            var type = typeResolver[resolvedEvent.Event.EventType];
            return (ISnapshot)JsonConvert.DeserializeObject(jsonData, type,_settings);
        }

        public static byte[] ConvertEventToBytes(this IEvent @event)
        {
            var serializeObject = JsonConvert.SerializeObject(@event, _settings);
            return Encoding.UTF8.GetBytes(serializeObject);
        }

        public static byte[] ConvertEventToBytes(this IStreamEvent @event)
        {
            var serializeObject = JsonConvert.SerializeObject(@event, _settings);
            return Encoding.UTF8.GetBytes(serializeObject);
        }
        public static byte[] ConvertSnapShotToBytes(this ISnapshot snapShot)
        {
            var serializeObject = JsonConvert.SerializeObject(snapShot, _settings);
            return Encoding.UTF8.GetBytes(serializeObject);
        }

        public static T ConvertToMeasurementBase<T>(this ResolvedEvent resolvedEvent)
        {
            // Uses Json.NET's default settings rather than the shared ones, so "$type" hints in
            // the payload are not honoured here.
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(resolvedEvent.Event.Data));
        }

        public static T ConvertToSeriesBase<T>(this ResolvedEvent resolvedEvent)
        {
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(resolvedEvent.Event.Data));
        }
    }
}
