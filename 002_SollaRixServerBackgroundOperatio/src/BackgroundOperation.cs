namespace SollaRix.Server.BackgroundOperations;

/// <summary>
/// An operation queued in the background job scheduler: the scheduler sets StartedOn and
/// FinishedOn around StartAsync, and the operation leaves its outcome in Result and its log in
/// Logger.
/// </summary>
public abstract class BackgroundOperation
{
    public Guid Id { get; protected set; } = Guid.NewGuid();

    public abstract string Name { get; }

    public IOperationLogger Logger { get; } = new OperationLogger();

    public BackgroundOperationResult? Result { get; set; }

    public DateTimeOffset? StartedOn { get; set; }

    public DateTimeOffset? FinishedOn { get; set; }

    /// <summary>
    /// False while there is no result yet.
    /// </summary>
    public bool HasError => Result?.HasError ?? false;

    /// <summary>
    /// Runs the operation; onChange tells the scheduler, with this operation's Id, that its log or
    /// state changed.
    /// </summary>
    public abstract Task<IBackgroundOperationContext> StartAsync(Func<Guid, ValueTask> onChange);

    /// <summary>
    /// Nothing to stop unless the operation holds something running.
    /// </summary>
    public virtual Task StopAsync() => Task.CompletedTask;
}
