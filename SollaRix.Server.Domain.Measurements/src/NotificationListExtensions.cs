using SollaRix.Server.Contract.Notifications;

namespace SollaRix.Server.Domain.Measurements;

/// <summary>
/// Awaits a call that prepares notifications and adds them to the list the caller sends after its
/// commit.
/// </summary>
public static class NotificationListExtensions
{
    public static async Task AddResultToAsync(this Task<IList<NotificationObject?>> task, List<NotificationObject?> notifications)
    {
        notifications.AddRange(await task.ConfigureAwait(false));
    }

    public static async Task AddResultToAsync(this ValueTask<IList<NotificationObject?>> task, List<NotificationObject?> notifications)
    {
        notifications.AddRange(await task.ConfigureAwait(false));
    }
}
