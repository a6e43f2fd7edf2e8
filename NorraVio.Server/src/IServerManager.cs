/*
 * Declares the server-side operations for coupling named servers and opening connections to them
 * over an acknowledging SignalR connection. Once connected, messages go out by network connection
 * id: Tell sends without a result, and Ask returns an ApiResult.
 */
using NorraVio.Core.Message;
using NorraVio.Server.SignalR;

namespace NorraVio.Server;

public interface IServerManager
{
    Task<string> CoupleAsync(string name);

    Task DecoupleAllAsync();

    Task<bool> ConnectAsync(string serverHostName, string key, string patTesterName, AcknowledgingSignalRConnection connection);

    Task DisconnectAsync(string networkConnectionId);

    Task TellAsync(string networkConnectionId, ServerMessageTarget target, object message);

    Task<ApiResult<object>> AskAsync(string networkConnectionId, ServerMessageTarget target, string type, object message);

    void Seed();
}
