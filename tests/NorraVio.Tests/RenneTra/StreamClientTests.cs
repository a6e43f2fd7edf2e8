/*
 * Checks that StreamClient keeps delivering stream items after a response it cannot deserialize.
 * The fake MQTT connection lets the test push raw responses through a subject.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using MessagePack;
using Microsoft.Extensions.Logging.Abstractions;
using RenneTra.Client;
using RenneTra.Client.Mqtt;
using RenneTra.Shared.Data;
using RenneTra.Shared.Data.Response;

namespace NorraVio.Tests.RenneTra;

public class StreamClientTests
{
    [Fact]
    public async Task An_undecodable_message_is_skipped_and_the_next_item_still_arrives()
    {
        var connection = new Connection();
        await using var client = new StreamClient(NullLogger<StreamClient>.Instance,
            new StreamClientConfig { Name = "readings" }, connection);
        var received = new List<StreamItem>();
        // The empty error handler keeps Subscribe from throwing. If the bad message ended the
        // stream with an error, received would stay empty and the assertion would fail.
        using var subscription = client.StreamItemObservable.Subscribe(received.Add, _ => { });

        // A single byte that the serializer cannot read as a response.
        connection.Responses.OnNext([0xc1]);
        // Serialized through the IRenneTraResponse interface and addressed to the stream name the
        // client was configured with.
        connection.Responses.OnNext(MessagePackSerializer.Serialize<IRenneTraResponse>(new StreamResponse(
            new StreamName("readings"), new StreamItem(new StreamItemId(1), "Reading", [1]),
            new StreamState(0, BufferState.Ok, 0))));

        // Checked with no wait, because Subject.OnNext runs subscribers synchronously and the item
        // must be passed on during that call.
        Assert.Equal(1UL, Assert.Single(received).StreamItemId.Id);
    }

    private sealed class Connection : IMqttClientConnection
    {
        public Subject<byte[]> Responses { get; } = new();
        /// <summary>
        /// Never emits, so no connection state change reaches the client during the test.
        /// </summary>
        public IObservable<MqttConnectionStateChanged> ConnectedObservable => Observable.Never<MqttConnectionStateChanged>();
        public IObservable<byte[]> ResponseObservable => Responses;
        public Task StartAsync(StreamClientConfig config) => Task.CompletedTask;
        public Task SendRequestAsync(byte[] request) => Task.CompletedTask;
        public ValueTask DisposeAsync() => ValueTask.CompletedTask;
    }
}
