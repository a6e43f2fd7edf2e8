/*
 * Describes one RenneTra client stream connection: a four-state connection lifecycle, a pause
 * flag, an observable of state changes, and start, pause, resume and channel-type controls.
 */
using SollaRix.Server.Contract.Connections;

namespace SollaRix.Server.PatTester.Controller.RenneTra;

public enum RenneTraClientConnectionState
{
    Connecting = 0,
    Connected = 1,

    Disconnecting = 2,
    Disconnected = 3
}

public interface IRenneTraClientConnection : IAsyncDisposable
{
    /// <summary>
    /// Returns one of the four lifecycle states rather than a bool.
    /// </summary>
    RenneTraClientConnectionState IsConnected { get; }
    bool IsPaused { get; }

    IObservable<RenneTraClientConnectionState> IsConnectedObservable { get; }

    Task StartAsync();

    Task PauseAsync();

    Task ResumeAsync();

    /// <summary>
    /// Sets/changes the current channel type of this client
    /// </summary>
    /// <param name="channelType"></param>
    void SetChannelType(ChannelType channelType);

}
