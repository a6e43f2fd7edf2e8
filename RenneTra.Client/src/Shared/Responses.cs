using MessagePack;

namespace RenneTra.Shared.Data.Response;

/// <summary>
/// A message from the server to a stream client, sent on "stream/response/&lt;name&gt;".
/// </summary>
[Union(0, typeof(StreamResponse))]
[Union(1, typeof(ErrorResponse))]
public interface IRenneTraResponse
{
    StreamName StreamName { get; }
}

/// <summary>
/// One item of the stream together with the stream's queue state when it was sent.
/// </summary>
[MessagePackObject]
public record StreamResponse(
    [property: Key(0)] StreamName StreamName,
    [property: Key(1)] StreamItem StreamItem,
    [property: Key(2)] StreamState State) : IRenneTraResponse;

/// <summary>
/// Tells the client that the server could not serve its request.
/// </summary>
[MessagePackObject]
public record ErrorResponse(
    [property: Key(0)] StreamName StreamName,
    [property: Key(1)] string ErrorMessage) : IRenneTraResponse;
