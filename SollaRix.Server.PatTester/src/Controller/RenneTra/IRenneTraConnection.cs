using SollaRix.Server.Contract.Connections;
using SollaRix.Server.PatTester.Controller.RenneTra.Messages;
using RenneTra.Shared.Data;


namespace SollaRix.Server.PatTester.Controller.RenneTra;

/// <summary>
/// Main connection to a RenneTra for sending and receiving of messages
/// </summary>
public interface IRenneTraConnection : IAsyncDisposable
{
    /// <summary>
    /// Adds a new sending client connection is added
    /// </summary>
    Task AddConnectionAsync(RenneTraChannelConfig channelConfig);

    /// <summary>
    /// Removes a sending client connection is added
    /// </summary>
    Task RemoveConnectionAsync(RenneTraChannelConfig channelConfig);

    /// <summary>
    /// Pauses the sending of data.
    /// </summary>
    Task PauseConnectionAsync(RenneTraChannelConfig channelConfig);

    /// <summary>
    /// Resumes the sending of the data for all clients
    /// </summary>
    Task ResumeConnectionAsync(RenneTraChannelConfig channelConfig);

    /// <summary>
    /// Changes the channel type for single client from all availbale
    /// </summary>
    /// <param name="channelId"></param>
    void ChangeChannelType(Guid channelId, ChannelType channelType);

    /// <summary>
    /// Indicates if the instance is started
    /// </summary>
    bool IsStarted { get; }


    /// <summary>
    /// Indicates if one or more client are connected...
    /// </summary>
    bool IsConnected { get; }


    /// <summary>
    /// Observes the connection state changes ... true/false for connected/disconnected 
    /// </summary>
    public IObservable<bool> IsConnectedObservable { get; }
}
