using SollaRix.Server.Domain.Controller.Runtime.States.Controller;
using SollaRix.Server.Utils.Common.Results;
using SollaRix.Server.Utils.Server.StreamControl;
using NorraVio.Device.Messages.Other;
using NorraVio.Device.Messages.Scripts.Commands;
using System.Threading.Channels;

namespace SollaRix.Server.Domain.Controller.Runtime.Connection;

/// <summary>
/// Defines the contract for controller connection operations including lifecycle management,
/// message sending, and connection state tracking.
/// </summary>
public interface IControllerConnection : IAsyncDisposable {
    /// <summary>
    /// Starts the controller connection and begins listening for controller events.
    /// </summary>
    /// <param name="controllerSettings">The controller settings to connect with.</param>
    /// <param name="serverHostName">The server hostname for controller communication.</param>
    /// <param name="listener">The listener function to handle controller events.</param>
    Task StartAsync(ControllerSettings controllerSettings, string serverHostName,
        Func<Result<ControllerEventArgs>, Task> listener);

    /// <summary>
    /// Gets a value indicating whether the connection is currently established.
    /// </summary>
    bool IsConnected { get; }

    /// <summary>
    /// Establishes the initial connection and coupling with the controller identified by the IP address.
    /// </summary>
    /// <param name="ip">The IP address of the controller to couple with.</param>
    /// <param name="serverHostName">The server hostname for controller communication.</param>
    /// <returns>A task that represents the asynchronous operation, containing the coupling information if successful.</returns>
    Task<Coupling> CoupleAsync(string ip, string serverHostName);

    /// <summary>
    /// Decouples from the controller and terminates the connection.
    /// </summary>
    /// <returns>A task that represents the asynchronous operation, containing a result indicating success or failure.</returns>
    Task<Result<bool>> DecoupleAsync();

    /// <summary>
    /// Retrieves the certificate thumbprint from the controller identified by the IP address.
    /// </summary>
    /// <param name="ip">The IP address of the controller to retrieve the certificate thumbprint from.</param>
    /// <returns>A task that represents the asynchronous operation, containing the controller certificate thumbprint if successful.</returns>
    Task<string> GetCertificateThumbprintAsync(string ip);

    /// <summary>
    /// Sends a request message to the controller and waits for an acknowledgment response.
    /// </summary>
    /// <param name="message">The controller request message to send.</param>
    /// <returns>A task that represents the asynchronous operation, containing a result indicating whether the request was acknowledged.</returns>
    Task<Result<bool>> AskControllerAsync(IControllerRequest message);

    /// <summary>
    /// Sends a command message to the controller without waiting for a specific response.
    /// </summary>
    /// <param name="message">The controller request message to send.</param>
    /// <returns>A task that represents the asynchronous operation, containing a result indicating whether the message was sent successfully.</returns>
    Task<Result<bool>> TellControllerAsync(IControllerRequest message);

    /// <summary>
    /// Sends a command message to the script connection without waiting for a specific response.
    /// </summary>
    /// <param name="message">The controller request message to send to the script connection.</param>
    /// <returns>A task that represents the asynchronous operation, containing a result indicating whether the message was sent successfully.</returns>
    Task<Result<bool>> TellScriptAsync(IControllerRequest message);

    /// <summary>
    /// Sends a request message to the script connection and waits for an acknowledgment response.
    /// </summary>
    /// <param name="message">The controller request message to send to the script connection.</param>
    /// <returns>A task that represents the asynchronous operation, containing a result indicating whether the request was acknowledged.</returns>
    Task<Result<bool>> AskScriptAsync(IControllerRequest message);

    /// <summary>
    /// Sends a command message to the maintenance connection without waiting for a specific response.
    /// </summary>
    /// <param name="message">The controller request message to send to the maintenance connection.</param>
    /// <returns>A task that represents the asynchronous operation, containing a result indicating whether the message was sent successfully.</returns>
    Task<Result<bool>> TellMaintenanceAsync(IControllerRequest message);

    /// <summary>
    /// Subscribes to a data stream from the controller.
    /// </summary>
    /// <param name="request">The stream data request parameters.</param>
    /// <param name="target">The subscription target containing the callback or channel for receiving data.</param>
    Task<IControlledStream> StreamDataAsync(StartStreamData request, IStreamDataResultItemSubscriptionTarget target);

    /// <summary>
    /// Initiates a streaming operation and returns a channel reader for receiving stream items.
    /// </summary>
    /// <param name="message">The stream data request parameters.</param>
    /// <param name="token">The cancellation token.</param>
    /// <returns>A task that represents the asynchronous operation, containing a channel reader for receiving stream items.</returns>
    Task<ChannelReader<StreamDataResultItem>> StartStreamAsync(StartStreamData message, CancellationToken token);

    /// <summary>
    /// Gets the list of stream data subscriptions currently open on this connection.
    /// </summary>
    List<ControllerStreamDataSubscription> Subscriptions { get; }
}
