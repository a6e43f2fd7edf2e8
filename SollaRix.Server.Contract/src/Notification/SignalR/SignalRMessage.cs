/*
 * Pairs a string payload with a string naming its message type.
 */
namespace SollaRix.Server.Contract.Notification.SignalR;

public record SignalRMessage : ISignalRMessage
{
    public string Data { get; init; }

    public string MessageTypeName { get; init; }
}
