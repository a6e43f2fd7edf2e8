/*
 * Wraps an IBackgroundOperation as a BackgroundOperation, reusing its Id and exposing its
 * Description as Name. StartAsync runs the wrapped operation to completion with a new context
 * whose change callback reports this Id, then stores the outcome in Result. An exception is turned
 * into a failure result carrying its reason instead of propagating.
 */
using System;
using System.Threading.Tasks;
using SollaRix.Server.BackgroundOperations;
using SollaRix.Server.Domain.Systems.MaintenanceTasks;
using SollaRix.Server.Utils.Common.Reasons;
// ReSharper disable MethodSupportsCancellation

namespace SollaRix.Server.Commands;

public class DelayedBackgroundOperation : BackgroundOperation
{
    private readonly IBackgroundOperation _backgroundOperation;

    public DelayedBackgroundOperation(
        IBackgroundOperation backgroundOperation)
    {
        _backgroundOperation = backgroundOperation;
        // Sharing the wrapped Id makes the changes reported through OnChange carry the same Id as
        // the wrapped operation.
        base.Id = backgroundOperation.Id;
    }

    public override string Name => _backgroundOperation.Description;

    public override async Task<IBackgroundOperationContext> StartAsync(Func<Guid, ValueTask> onChange)
    {
        var context = new BackgroundOperationContext
        {
            OnChange = () => onChange(Id),
            Logger = Logger
        };

        try
        {
            Result = await _backgroundOperation.RunAsync(context).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            Result = new FailBackgroundOperationResult
            {
                ErrorReason = e.GetExceptionReason("Failed executing background operation")
            };
        }
        
        return context;
    }

    /// <summary>
    /// The wrapped operation has no way to be stopped, so it runs to its end.
    /// </summary>
    public override Task StopAsync() => Task.CompletedTask;
}
