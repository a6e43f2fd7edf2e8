/*
 * Adapts a delegate and its parameter into an IBackgroundOperation: each instance gets a new Guid,
 * and RunAsync wraps the supplied context with Parameter before invoking Work and returning its
 * result.
 */
namespace SollaRix.Server.BackgroundOperations;

public class OperationCommand<T> : IBackgroundOperation
{
    public Guid Id { get; } = Guid.NewGuid();

    public required T Parameter { get; init; }

    public required string Description { get; init; }
    public required Func<IBackgroundOperationContext<T>, Task<BackgroundOperationResult>> Work { get; init; }
    
    public async Task<BackgroundOperationResult> RunAsync(IBackgroundOperationContext context)
    {
        var bgContext = new BackgroundOperationContext<T>(context, Parameter);
        return await Work.Invoke(bgContext).ConfigureAwait(false);
    }
}
