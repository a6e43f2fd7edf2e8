/*
 * Accepts IConcurrentSignalRMessage instances through NotifyAsync. A separate asynchronous call
 * starts the message queue.
 */
using SollaRix.Server.Contract.Notification.SignalR;

namespace SollaRix.Server.Contract.Notification.SignalR;

public interface INotification
{
   Task NotifyAsync(IConcurrentSignalRMessage message);
   Task StartSignalRMessageQueueAsync();
}
