/*
 * Lists the hub methods a controller calls. Couple returns a DevicePairing, and Tell carries a
 * message type name with its payload as raw JSON.
 */
using NorraVio.Core.Message;
using System.Text.Json;

namespace NorraVio.Server.SignalR;

public interface IControllerHubServerContract
{
    Task<ApiResult<DevicePairing>> Couple(string name);

    Task<ApiResult> Decouple(string key);

    Task<ApiResult> Connect(string serverHostName, string key, string patTesterName);

    Task<ApiResult> Tell(ServerMessageTarget target, string type, JsonElement json);
}
