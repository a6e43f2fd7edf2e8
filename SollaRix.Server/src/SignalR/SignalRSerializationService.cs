/*
 * Wraps a message in a SignalRMessage holding its JSON and its runtime type name.
 */
using SollaRix.Server.Contract.Notification.SignalR;
using Newtonsoft.Json;

namespace SollaRix.Server.SignalR;

public class SignalRSerializationService : ISignalRSerializationService
{
    /// <summary>
    /// Auto writes $type metadata for nested values whose runtime type differs from their declared
    /// type.
    /// </summary>
    private static readonly JsonSerializerSettings _settings = new()
    {
        TypeNameHandling = TypeNameHandling.Auto
    };

    public ISignalRMessage Serialize(IConcurrentSignalRMessage message)
    {
        var signalRMessage = new SignalRMessage
        {
            Data = JsonConvert.SerializeObject(message, _settings),
            MessageTypeName = message.GetType().Name
        };
        return signalRMessage;
    }
}
