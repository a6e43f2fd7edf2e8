using SollaRix.Server.Contract.Notification.SignalR;

namespace SollaRix.Server.SignalR;

/// <summary>
/// Turns a message for the notification hub's clients into its wire form.
/// </summary>
public interface ISignalRSerializationService
{
    ISignalRMessage Serialize(IConcurrentSignalRMessage message);
}
