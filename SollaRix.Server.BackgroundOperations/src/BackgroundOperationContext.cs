/*
 * Adds a typed Parameter to an existing operation context: Logger, Notifications and
 * StateHasChangedAsync all forward to the wrapped context, so log entries and notifications land
 * in the same shared objects.
 */
using SollaRix.Server.Contract.Notifications;

namespace SollaRix.Server.BackgroundOperations;

public class BackgroundOperationContext<T> : IBackgroundOperationContext<T>
{
    private readonly IBackgroundOperationContext _inner;

    public BackgroundOperationContext(IBackgroundOperationContext inner, T parameter)
    {
        _inner = inner;
        Parameter = parameter;
    }

    public T Parameter { get; }

    public IOperationLogger Logger => _inner.Logger;

    public IList<NotificationObject?> Notifications => _inner.Notifications;
    public ValueTask StateHasChangedAsync() => _inner.StateHasChangedAsync();
}
