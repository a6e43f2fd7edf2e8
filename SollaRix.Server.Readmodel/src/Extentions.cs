/*
 * Turns EventStore resolved events into typed objects and reads a stream's last event number. Each
 * conversion decodes the event's bytes as UTF-8 JSON and deserializes them into the given type
 * with TypeNameHandling.Auto. The IAggregateEvent results also get the event number as their
 * version.
 */
using System.Text;

using EventStoreClient = EventStore.ClientAPI;

using Newtonsoft.Json;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Streams.Events;
using SollaRix.Server.Readmodel.Subscriptions.AggregateSubscriptions;

namespace SollaRix.Server.Readmodel;

public static class Extentions
{
    /// <summary>
    /// The caller picks the type. A payload whose type is not a StreamBase fails at the cast.
    /// </summary>
    public static StreamBase ConvertToStreamBase(this EventStoreClient.ResolvedEvent resolvedEvent, Type type)
    {
        return (StreamBase)JsonConvert.DeserializeObject(
            Encoding.UTF8.GetString(resolvedEvent.Event.Data), type,
            new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto }
        );
    }

    public static IAggregateEvent ConvertToIAggregateEvent(this EventStoreClient.ResolvedEvent resolvedEvent, Type type)
    {
        var aggregateEvent = (IAggregateEvent)JsonConvert.DeserializeObject(
            Encoding.UTF8.GetString(resolvedEvent.Event.Data),
            type,
            new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto }
        );

        aggregateEvent.VersionNumber = resolvedEvent.Event.EventNumber;
        return aggregateEvent;
    }

    /// <summary>
    /// Keeps the raw bytes, the type and the stream position so deserialization can run later
    /// through the overload below, which gives the same result as the direct conversion.
    /// </summary>
    public static UnSerializedEvent ConvertToUnSerializedEvent(this EventStoreClient.ResolvedEvent resolvedEvent, Type type)
    {
        return new UnSerializedEvent
        {
            Data = resolvedEvent.Event.Data,
            Type = type,
            VersionNumber = resolvedEvent.Event.EventNumber,
            StreamName = resolvedEvent.Event.EventStreamId
        };
    }

    public static IAggregateEvent ConvertToIAggregateEvent(this UnSerializedEvent unSerializedEvent)
    {
        var aggregateEvent = (IAggregateEvent)JsonConvert.DeserializeObject(
            Encoding.UTF8.GetString(unSerializedEvent.Data),
            unSerializedEvent.Type,
            new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto }
        );

        aggregateEvent.VersionNumber = unSerializedEvent.VersionNumber;

        return aggregateEvent;
    }

    public static async Task<long> GetLastEventNumberAsync(this EventStoreClient.IEventStoreConnection connection, string projectionName)
    {
        // Reads one event backwards from the end without resolving links, so the number is that of
        // the newest entry in the stream itself.
        var slice = await connection.ReadStreamEventsBackwardAsync(projectionName, EventStoreClient.StreamPosition.End, 1, false).ConfigureAwait(false);

        // Any status other than Success, such as a missing or deleted stream, reports 0, the same
        // value as a stream whose only event is number 0.
        if (slice.Status != EventStoreClient.SliceReadStatus.Success) return 0;

        var resolvedEvent = slice.Events.First();
        return resolvedEvent.OriginalEventNumber;
    }
}
