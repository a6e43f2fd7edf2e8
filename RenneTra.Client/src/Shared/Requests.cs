using MessagePack;

namespace RenneTra.Shared.Data.Request;

/// <summary>
/// A message from a stream client to the server, sent on "stream/request/&lt;name&gt;".
/// </summary>
[Union(0, typeof(StartStreamRequest))]
[Union(1, typeof(AcknowledgeRequest))]
[Union(2, typeof(ErrorRequest))]
public interface IRenneTraRequest
{
    StreamName StreamName { get; }
}

/// <summary>
/// Sent by the client each time its connection state changes.
/// </summary>
[MessagePackObject]
public record StartStreamRequest([property: Key(0)] StreamName StreamName) : IRenneTraRequest;

/// <summary>
/// Confirms that the item with this id arrived, so the server sends the next one.
/// </summary>
[MessagePackObject]
public record AcknowledgeRequest(
    [property: Key(0)] StreamName StreamName,
    [property: Key(1)] StreamItemId StreamItemId) : IRenneTraRequest;

/// <summary>
/// Reports an error on the client side; the server logs it.
/// </summary>
[MessagePackObject]
public record ErrorRequest(
    [property: Key(0)] StreamName StreamName,
    [property: Key(1)] string ErrorMessage,
    [property: Key(2)] string? ErrorSource) : IRenneTraRequest;
