/*
 * Context handed to a running background operation: StateHasChangedAsync invokes the supplied
 * OnChange callback, and Notifications is a per-instance list that starts empty.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SollaRix.Server.BackgroundOperations;
using SollaRix.Server.Contract.Notifications;

namespace SollaRix.Server.Commands;

public sealed class BackgroundOperationContext : IBackgroundOperationContext
{
    public async ValueTask StateHasChangedAsync()
        => await OnChange().ConfigureAwait(false);

    public required Func<ValueTask> OnChange { get; init; }
    public required IOperationLogger Logger { get; init; }

    public IList<NotificationObject?> Notifications { get; } = [];
}
