using SollaRix.Server.Contract.Notification.SignalR;

namespace SollaRix.Server.SignalR;

/// <summary>
/// A serialized notification: the JSON of the message and its type name.
/// </summary>
public class SignalRMessage : ISignalRMessage
{
    public string MessageTypeName { get; init; } = string.Empty;
    public string Data { get; init; } = string.Empty;
}
