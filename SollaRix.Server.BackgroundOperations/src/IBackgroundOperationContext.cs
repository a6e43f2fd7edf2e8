/*
 * What running work receives: a logger, notifications and a state-change signal; the generic form
 * adds a covariant Parameter.
 */
using SollaRix.Server.Contract.Notifications;

namespace SollaRix.Server.BackgroundOperations;

public interface IBackgroundOperationContext
{
    IOperationLogger Logger { get; }

    IList<NotificationObject?> Notifications { get; }

    ValueTask StateHasChangedAsync();
}

public interface IBackgroundOperationContext<out T> : IBackgroundOperationContext
{
    T Parameter { get; }
}
