/*
 * Sends a SignalR message, a type name plus string data, asynchronously.
 */
using System.Threading.Tasks;

namespace SollaRix.Server.Contract.Notification.SignalR;

public interface INotificationHub
{
   Task NotifyAsync(ISignalRMessage message);
}
