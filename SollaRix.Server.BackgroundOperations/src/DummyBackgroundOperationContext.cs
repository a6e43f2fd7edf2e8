/*
 * Context with a fresh empty notification list per instance; StateHasChangedAsync throws
 * NotSupportedException, so work run with it cannot report state changes.
 */
using SollaRix.Server.Contract.Notifications;

namespace SollaRix.Server.BackgroundOperations;

public class DummyBackgroundOperationContext : IBackgroundOperationContext
{
    public IOperationLogger Logger { get; }

    public ValueTask StateHasChangedAsync()
    {
        throw new NotSupportedException();
    }

    public IList<NotificationObject?> Notifications { get; } = new List<NotificationObject?>();
}
