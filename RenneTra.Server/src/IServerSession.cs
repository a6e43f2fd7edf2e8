namespace RenneTra.Server;

using RenneTra.Shared.Data.Request;

/// <summary>
/// Disposal is asynchronous, so callers must await DisposeAsync rather than drop the session.
/// </summary>
public interface IServerSession : IAsyncDisposable
{
    /// <summary>
    /// The <see cref="SessionKey"/> used to identify the session.
    /// </summary>
    public SessionKey Key { get; }

    /// <summary>
    /// The <see cref="SessionStateEnum"/> value that contains the overall current state of this session.
    /// </summary>
    public SessionStateEnum LastState { get; }

    /// <summary>
    /// Gets the number of items that has been transferred for this session.
    /// </summary>
    public ulong ItemsTransferred { get; }

    /// <summary>
    /// Acknowledges a transmission during a message stream.
    /// </summary>
    /// <param name="request">
    /// An instance of the <see cref="AcknowledgeRequest"/> object that defines the request to
    /// acknowledge.
    /// </param>
    /// <returns>
    /// An awaitable <see cref="Task"/> that represents the instance.
    /// </returns>
    Task AcknowledgeAsync(AcknowledgeRequest request);
}
