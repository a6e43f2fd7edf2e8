namespace SollaRix.Server.Contract.Notification.SignalR;

/// <summary>
/// A message for the web clients that may be sent from any thread: INotification queues it, and
/// the SignalR serialization wraps it as JSON together with its short type name.
/// </summary>
public interface IConcurrentSignalRMessage
{
}
