using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Connections.Command.DeviceInterface;

namespace SollaRix.Server.PatTester.Controller.Http.Connection;

/// <summary>
/// Http connection to noVA device
/// </summary>
public interface IConnectionHttp
{
    /// <summary>
    /// Triggers a availbility check on the device
    /// </summary>
    Task<DeviceStatus> CheckAvailabilityAsync(CancellationToken token, bool retryOnRetryableError = false);

    /// <summary>
    /// Requests a change for the channel status
    /// 
    /// Returns when no error is known 
    /// </summary>
    Task<bool> RequestChannelStatusAsync(CancellationToken token);



    // Scripts 
    /// <summary>
    /// Sends the temperature change request as defined in the test definition to the server
    /// 
    /// sending can be ignored if the device denies the instruction trough a unallowed state. 
    /// The ignore does not return directly, the internal instructions are queued and trggered later... 
    /// </summary>
    Task<bool> ChangeTemperatureAsync(ChangeTemperatureCommand command, Guid channelId, CancellationToken token);

    /// <summary>
    /// Sends the start script instruction as defined in the test definition to the server
    /// 
    /// sending can be ignored if the device denies the instruction trough a unallowed state. 
    /// The ignore does not return directly, the internal instructions are queued and trggered later... 
    /// </summary>
    Task<bool> StartScriptAsync(StartScriptCommand command, Guid channelId, CancellationToken token);

    /// <summary>
    /// Sends the update custom script instruction as defined in the test definition to the server
    /// 
    /// sending can be ignored if the device denies the instruction trough a unallowed state. 
    /// The ignore does not return directly, the internal instructions are queued and trggered later... 
    /// </summary>
    Task<bool> UpdateCustomScriptAsync(UpdateCustomScriptCommand command, Guid channelId, CancellationToken token);

    /// <summary>
    /// Sends reset instruction to the server
    /// 
    /// </summary>
    Task<bool> ResetAsync(Guid channelId, CancellationToken token);

    /// <summary>
    /// Sends reset instruction for all channels to the server
    /// 
    /// </summary>
    Task<bool> ResetAllAsync(CancellationToken token);

    /// <summary>
    /// Sends redetect instruction to the server
    /// 
    /// handled as Reset
    /// </summary>
    Task<bool> DetectCellAsync(Guid channelId, CancellationToken token);

    /// <summary>
    /// Sends shutdown instruction to the noVA device
    /// 
    /// </summary>
    Task<bool> ShutdownAsync(CancellationToken token);

    /// <summary>
    /// Sends restart instruction to the noVA device
    /// 
    /// </summary>
    Task<bool> RestartAsync(CancellationToken token);

    /// <summary>
    /// Uploads device information to the device based on the test definition...
    /// </summary>
    Task<bool> DeviceInfoAsync(CancellationToken token);



    // Server and Connection

    /// <summary>
    /// Sends connect device to the server/host  
    ///
    /// return is async not done yet, shortly after connection is created by the device...
    /// 
    /// Request is ignored if already connected to a server, rejects also only disconnect request if no connection is present... 
    /// </summary>
    Task<bool> ConnectDeviceToServerAsync(CancellationToken token, Uri serverUri, Guid uniqueConnectionId, string deviceAlias);

    /// <summary>
    /// Sends disconnect device to the server 
    ///
    /// return is async not done yet, shortly after connection is created by the device...
    /// 
    /// Request is ignored if already connected to a server, rejects also only disconnect request if no connection is present... 
    /// </summary>
    Task<bool> DisconnectDeviceFromServerAsync(CancellationToken token);

    /// <summary>
    /// Changes the alias of the noVA device  
    /// </summary>
    Task<bool> ChangeAliasAsync(ChangeDeviceAliasCommand command,CancellationToken token);


    /// <summary>
    /// Only available as a device-wide operation, unlike DetectCellAsync, which takes a single
    /// channelId.
    /// </summary>
    Task<bool> ReDetectAsync(CancellationToken token);

}
