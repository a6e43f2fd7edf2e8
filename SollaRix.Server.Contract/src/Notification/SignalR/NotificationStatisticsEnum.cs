/*
 * Notification counter kinds: Queue 0, Processed 1, Failed 2.
 */
namespace SollaRix.Server.Contract.Notification.SignalR;

public enum NotificationStatisticsEnum
{
    Queue,
    Processed,
    Failed
}
