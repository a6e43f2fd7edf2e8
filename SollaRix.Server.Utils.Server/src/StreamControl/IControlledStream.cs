namespace SollaRix.Server.Utils.Server.StreamControl;

/// <summary>
/// Interface for a controlled stream
/// </summary>
public interface IControlledStream
{
    /// <summary>
    /// Stream state
    /// </summary>
    public ControlledStreamState State { get; }

    /// <summary>
    /// Disposes all resources held by a stream
    /// </summary>
    public Task DisposeAsync();
}

/// <summary>
/// Backpressure and StorageFull are distinct from Disconnected: the stream stays connected but
/// cannot accept data.
/// </summary>
public enum ControlledStreamState
{
    Initializing,
    Connected,
    Disconnected,
    Backpressure,
    StorageFull,

    // The states the stream subscriptions and the data collector report: the life of a stream
    // from requested to stored or deleted, and why a running stream paused.
    Null,
    New,
    Requested,
    Initiated,
    NotRunning,
    Written,
    Stored,
    NoRead,
    Stopped,
    Deleted,
    ConnectionLost,
    SkipToNewBufferReception,
    SkipToStoreFullProtection
}
